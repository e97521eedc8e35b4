// Stand-in for the asset library's missing-decoder error: raised when a file needs a decoder (e.g. QuickTime) that is not installed.
using System;

namespace SelleVan.AssetsManager
{
    public class LackDecoderException : Exception
    {
        public LackDecoderException(string message) : base(message)
        {
        }
    }
}
