/*
 * Turns device-change window messages into events that name drive roots. HandleMessage has to be
 * called with messages from a window procedure. It reads the broadcast header from lParam and
 * continues only for volume notifications. For each bit set in the volume unit mask, it raises
 * DeviceArrived or DeviceRemoved once.
 */
using System;
using System.Runtime.InteropServices;

namespace Ellemex.Recode.Helper
{
    public class DeviceDetectorEventArgs : EventArgs
    {
        public DeviceDetectorEventArgs(string path)
        {
            this.Path = path;
        }
        public string Path { get; private set; }
    }

    public static class DeviceDetector
    {
        const uint DBT_DEVICEARRIVAL = 0x8000;
		const uint DBT_DEVICEREMOVECOMPLETE = 0x8004;
		const uint DBT_DEVTYP_VOLUME = 2;

        /// <summary>
        /// Sequential layout keeps the fields in declaration order, so PtrToStructure can read them
        /// from the native memory at lParam.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        struct DEV_BROADCAST_HDR
        {
            public uint dbch_Size;
            public uint dbch_DeviceType;
            public uint dbch_Reserved;
        }

        [StructLayout(LayoutKind.Sequential)]
        struct DEV_BROADCAST_VOLUME
        {
            public uint dbcv_size;
            public uint dbcv_devicetype;
            public uint dbcv_reserved;
            public uint dbcv_unitmask;
            public ushort dbcv_flags;
        }

		/// <summary>
		/// Starting with an empty handler means the event is never null, so HandleMessage can raise
		/// it without a null check.
		/// </summary>
		public static event DeviceDetectorEventHandler DeviceArrived = (sender, e) => { };

		public static event DeviceDetectorEventHandler DeviceRemoved = (sender, e) => { };

        public static void HandleMessage(int msg, IntPtr wParam, IntPtr lParam)
        {
            // Only message 0x219 is handled. Every other message returns at once.
            if (msg != 0x219)
                return;

            if (wParam != new IntPtr(DBT_DEVICEARRIVAL) && wParam != new IntPtr(DBT_DEVICEREMOVECOMPLETE))
                return;

            // Only the common header is read first. Its device type decides whether the memory can
            // be read as the larger volume structure.
            DEV_BROADCAST_HDR hdr = (DEV_BROADCAST_HDR)Marshal.PtrToStructure(lParam, typeof(DEV_BROADCAST_HDR));

            if (hdr.dbch_DeviceType != DBT_DEVTYP_VOLUME)
                return;

            DEV_BROADCAST_VOLUME vol = (DEV_BROADCAST_VOLUME)Marshal.PtrToStructure(lParam, typeof(DEV_BROADCAST_VOLUME));
            
            // Select Handler
            DeviceDetectorEventHandler handler = (wParam == new IntPtr(DBT_DEVICEARRIVAL)) ? DeviceArrived : DeviceRemoved;
            
            // Extract drive letter (position in mask)
            for (int i = 0; i < 32; i++)
            {
                // Bit i stands for drive letter 'A' + i. For example, a mask of 0x14 has bits 2
                // and 4 set, which raises the event for "C:\" and then "E:\".
                if ((vol.dbcv_unitmask & 0x1) != 0)
                {
                    handler(null, new DeviceDetectorEventArgs(String.Format("{0}:\\", (char)('A' + i))));
                }

                // Shifting moves the next drive's bit into the lowest position, which is the one
                // tested above.
                vol.dbcv_unitmask >>= 1;
            }
        }
    }
}
