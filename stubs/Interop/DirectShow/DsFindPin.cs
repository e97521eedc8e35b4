// Stand-in for the DirectShow pin finder: no filter exists here (every filter class reports it is not installed), so no pin is found.
using System;

namespace SelleVan.Common.Interop
{
    public static class DsFindPin
    {
        public static IPin ByDirection(IBaseFilter filter, PinDirection direction, int index)
        {
            return null;
        }

        public static IPin ByMediaType(IBaseFilter filter, PinDirection direction, Guid majorType)
        {
            return null;
        }
    }
}
