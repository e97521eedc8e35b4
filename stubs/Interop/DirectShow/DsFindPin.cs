// Stand-in for the DirectShow pin finder: walks a filter's pins by direction and media type.
using System;
using System.Runtime.InteropServices;

namespace SelleVan.Common.Interop
{
    public static class DsFindPin
    {
        /// <summary>
        /// The index-th pin of the given direction, or null.
        /// </summary>
        public static IPin ByDirection(IBaseFilter filter, PinDirection direction, int index)
        {
            IEnumPins pins;
            if (filter == null || filter.EnumPins(out pins) != 0)
            {
                return null;
            }
            IPin[] pin = new IPin[1];
            while (pins.Next(1, pin, IntPtr.Zero) == 0)
            {
                PinDirection pinDirection;
                pin[0].QueryDirection(out pinDirection);
                if (pinDirection == direction)
                {
                    if (index == 0)
                    {
                        return pin[0];
                    }
                    index--;
                }
                Marshal.ReleaseComObject(pin[0]);
            }
            return null;
        }

        /// <summary>
        /// The first pin of the given direction offering the given major media type, or null.
        /// </summary>
        public static IPin ByMediaType(IBaseFilter filter, PinDirection direction, Guid majorType)
        {
            IEnumPins pins;
            if (filter == null || filter.EnumPins(out pins) != 0)
            {
                return null;
            }
            IPin[] pin = new IPin[1];
            while (pins.Next(1, pin, IntPtr.Zero) == 0)
            {
                PinDirection pinDirection;
                pin[0].QueryDirection(out pinDirection);
                IEnumMediaTypes types;
                if (pinDirection == direction && pin[0].EnumMediaTypes(out types) == 0)
                {
                    AMMediaType[] type = new AMMediaType[1];
                    while (types.Next(1, type, IntPtr.Zero) == 0)
                    {
                        bool found = type[0].majorType == majorType;
                        DsUtils.FreeAMMediaType(type[0]);
                        if (found)
                        {
                            return pin[0];
                        }
                    }
                }
                Marshal.ReleaseComObject(pin[0]);
            }
            return null;
        }
    }
}
