// Stand-in for the DirectShow nullable 64-bit value passed to seeking calls: keeps the value it is given and hands it back.
namespace SelleVan.Common.Interop
{
    public class DsLong
    {
        private readonly long _value;

        public DsLong(long value)
        {
            _value = value;
        }

        public long ToInt64()
        {
            return _value;
        }

        public static explicit operator DsLong(long value)
        {
            return new DsLong(value);
        }
    }
}
