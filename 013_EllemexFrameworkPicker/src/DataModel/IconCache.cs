/*
 * Caches frozen WPF images of native image-list icons, keyed by list handle and index, so each
 * icon is converted only on its first request.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media;
using System.Windows.Interop;
using System.Windows;
using System.Globalization;

namespace Ellemex.Framework.Picker.DataModel
{
    internal static class IconCache
    {
        static Dictionary<string, ImageSource> icons = new Dictionary<string, ImageSource>();

        public static ImageSource GetIcon(IntPtr imageListHandle, int index)
        {
            string key = string.Format(CultureInfo.InvariantCulture, "{0}:{1}", imageListHandle, index);

            ImageSource result = null;
            if (icons.TryGetValue(key, out result))
            {
                return result;
            }

            IntPtr hIcon = NativeMethods.ImageList_GetIcon(imageListHandle, index, NativeMethods.ILD.NORMAL); ;
            if (hIcon != IntPtr.Zero)
            {
                result = Imaging.CreateBitmapSourceFromHIcon(
                                hIcon,
                                Int32Rect.Empty,
                                null);
                // The bitmap no longer needs the native icon, so its handle is destroyed at once;
                // freezing makes the image immutable and usable across threads.
                NativeMethods.DestroyIcon(hIcon);
                result.Freeze();
            }

            // A null result is stored too, so later calls for that key return null without
            // retrying.
            icons[key] = result;
            return result;
        }
    }
}
