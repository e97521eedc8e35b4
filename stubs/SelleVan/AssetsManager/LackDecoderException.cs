// Stand-in for the asset library's missing-decoder error: what adding a file that needs a decoder (e.g. QuickTime) that is not installed raises; the stand-in library raises none.
using System;

namespace SelleVan.AssetsManager
{
    public class LackDecoderException : Exception
    {
    }
}
