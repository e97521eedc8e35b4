/*
 * A plain content control subclass that adds no members of its own.
 */
using System.Windows.Controls;

namespace MITETOR.WebCommunity.Core.View.Controls
{
    public class ProgressIndicator : ContentControl
    {
        public ProgressIndicator()
        {
        }
    }
}
