// Stand-in for the editing engine's Compression: content kept in a project as Base64 text of GZip-compressed bytes, unpacked again.

using System;
using System.IO;
using System.IO.Compression;

namespace SelleVan.Editing
{
    public static class Compression
    {
        public static byte[] DecompressStringToBytes(string compressed)
        {
            byte[] packed = Convert.FromBase64String(compressed);
            using (MemoryStream input = new MemoryStream(packed))
            using (GZipStream gzip = new GZipStream(input, CompressionMode.Decompress))
            using (MemoryStream output = new MemoryStream())
            {
                gzip.CopyTo(output);
                return output.ToArray();
            }
        }
    }
}
