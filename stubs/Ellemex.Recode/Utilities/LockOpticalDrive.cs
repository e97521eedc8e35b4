// Stand-in for the engine's optical drive lock (keeps Windows from auto-mounting the disc during a run): no drive control is present, so nothing is locked.
using System;

namespace Ellemex.Recode.Utilities
{
    public class LockOpticalDrive : IDisposable
    {
        public LockOpticalDrive(string path)
        {
        }

        public void Dispose()
        {
        }
    }
}
