/*
 * Pairs a texture name with its thumbnail image.
 */
using System.Windows.Media;

namespace SelleVan.EditingUI
{
    public class TextTexture
    {
        public string Texture {
            get;
            set;
        }

        public ImageSource Thumbnail {
            get;
            set;
        }
    }
}
