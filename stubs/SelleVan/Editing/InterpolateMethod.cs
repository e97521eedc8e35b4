// Stand-in for the editing engine's InterpolateMethod: how values between key frames are computed; an effect's supported methods
// are a combination of these bits.

using System;

namespace SelleVan.Editing
{
    [Flags]
    public enum InterpolateMethod
    {
        None = 0,
        Bezier = 1,
        Linear = 2,
        Jump = 4,
    }
}
