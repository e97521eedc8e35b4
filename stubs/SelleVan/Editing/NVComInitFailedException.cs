// Stand-in for the editing engine's NVComInitFailedException: a COM component of the engine (such as the effects) failed to start.

using System;

namespace SelleVan.Editing
{
    [Serializable]
    public class NVComInitFailedException : Exception
    {
        public NVComInitFailedException(string componentName, Exception innerException)
            : base(componentName, innerException)
        {
        }
    }
}
