// Stand-in for the AppFormat COM detector class: the detector is not installed, so creating it fails as an unregistered COM class does.
using System.Runtime.InteropServices;

namespace AppFormatCOM.Interop
{
    public class AppFormatDetectorClass
    {
        public AppFormatDetectorClass()
        {
            throw new COMException("The disc format detector (AppFormatCOM) is not installed.", unchecked((int)0x80040154));
        }

        public AppFormat Detect(string path)
        {
            return null;
        }
    }
}
