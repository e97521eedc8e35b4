// Stand-in for the NMCoFoundation COM raw-bytes value: hands out its length and a copy of its bytes.
using System;

namespace NMCoFoundationLib
{
    public interface INMCFPropertyValueBytes
    {
        void GetLength(out int length);

        void Get(out int length, IntPtr buffer);
    }
}
