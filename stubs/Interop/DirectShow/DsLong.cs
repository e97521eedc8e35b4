// Stand-in for the DirectShow nullable 64-bit value passed to seeking calls: keeps the value it is given.
namespace SelleVan.Common.Interop
{
    public class DsLong
    {
        private readonly long _value;

        public DsLong(long value)
        {
            _value = value;
        }

        public static explicit operator DsLong(long value)
        {
            return new DsLong(value);
        }
    }
}
