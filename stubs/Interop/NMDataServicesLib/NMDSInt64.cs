// Stand-in for the NMDataServices 64-bit integer: a value as its high and low 32-bit words.
namespace NMDataServicesLib
{
    public struct NMDSInt64
    {
        public int lHigh;
        public int lLow;
    }
}
