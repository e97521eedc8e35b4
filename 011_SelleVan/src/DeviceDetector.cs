/*
 * Turns Windows device-change messages about volumes into drive-root events. A window procedure
 * passes each message to HandleMessage. It ignores everything except arrival or remove-complete
 * broadcasts for volume devices. For those, it reads the volume structure from lParam and raises
 * DeviceArrived or DeviceRemoved once for each drive letter set in the unit mask. Both events
 * start with an empty handler, so raising them needs no null check.
 */
using System;
using System.Runtime.InteropServices;


namespace SelleVan
{
    public class DeviceDetectorEventArgs : EventArgs
    {
        public DeviceDetectorEventArgs(string path)
        {
            Path = path;
        }

        public string Path { get; private set; }
    }

    public delegate void DeviceDetectorEventHandler(object sender, DeviceDetectorEventArgs e);

    public static class DeviceDetector
    {
        #region Constants
        private const UInt32 DBT_DEVICEARRIVAL = 0x8000;
        private const UInt32 DBT_DEVICEREMOVECOMPLETE = 0x8004;
        private const UInt32 DBT_DEVTYP_VOLUME = 0x2;
        #endregion

        #region Methods
        #region Public
        public static void HandleMessage(Int32 msg, IntPtr wParam, IntPtr lParam)
        {
            if (msg != 537/*WM_DEVICECHANGE*/)
            {
                return;
            }

            if ((wParam != (IntPtr)DBT_DEVICEARRIVAL) &&
                (wParam != (IntPtr)DBT_DEVICEREMOVECOMPLETE))
            {
                return;
            }

            // Only the shared header is read at first, to check the device type before the larger
            // volume structure is read from the same pointer.
            var hdr = (DEV_BROADCAST_HDR)Marshal.PtrToStructure(lParam, typeof(DEV_BROADCAST_HDR));
            if (hdr.dbch_DeviceType != DBT_DEVTYP_VOLUME)
            {
                return;
            }

            var devVol = (DEV_BROADCAST_VOLUME)Marshal.PtrToStructure(lParam, typeof(DEV_BROADCAST_VOLUME));

            // wParam is known here to be one of the two codes, so the event is chosen once for all
            // drives in the mask.
            var eventHandler = wParam == (IntPtr)DBT_DEVICEARRIVAL ? DeviceArrived : DeviceRemoved;

            // Bit 0 stands for A, bit 1 for B, and so on. For example, a mask of 0x14 has bits 2
            // and 4 set and yields "C:\" and "E:\".
            for (var id = 0; id < 32; ++id)
            {
                if ((devVol.dbcv_unitmask & 0x1) != 0)
                {
                    // The sender passed to handlers is null.
                    eventHandler(null, new DeviceDetectorEventArgs(string.Format("{0}:\\", (Char)('A' + id))));
                }

                // Shifting clears the bit just tested, so each pass tests bit 0 of a local copy;
                // the memory at lParam is not touched.
                devVol.dbcv_unitmask = devVol.dbcv_unitmask >> 1;
            }
        }
        #endregion
        #endregion

        #region Events
        public static event DeviceDetectorEventHandler DeviceArrived = delegate { };
        public static event DeviceDetectorEventHandler DeviceRemoved = delegate { };
        #endregion

        #region Nested Types
        #region Structures
        // This structure is sent when the WM_DEVICECHANGE message is sent.
        // It describes the newly arrived device.
        struct DEV_BROADCAST_HDR
        {
            public UInt32 dbch_Size;
            public UInt32 dbch_DeviceType;
            public UInt32 dbch_Reserved;
        }

        // This structure contains information about a logical volume.
        struct DEV_BROADCAST_VOLUME
        {
            public UInt32 dbcv_size;
            public UInt32 dbcv_devicetype;
            public UInt32 dbcv_reserved;
            public UInt32 dbcv_unitmask;
            public UInt16 dbcv_flags;
        }
        #endregion
        #endregion
    }
}
