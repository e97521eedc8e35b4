// Stand-in for the editing engine's FrameValueProvider: the texture pictures (and their thumbnails) an effect offers.
// The effect library is not installed: there are none.

using System;
using System.Collections.Generic;

namespace SelleVan.Editing
{
    public static class FrameValueProvider
    {
        public static IList<string> GetThumbnail(Guid effectGuid)
        {
            return new List<string>();
        }

        public static string GetBitmap(Guid effectGuid, int index, bool fullSize)
        {
            return null;
        }
    }
}
