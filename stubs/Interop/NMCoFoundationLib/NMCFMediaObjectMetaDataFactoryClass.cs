// Stand-in for the NMCoFoundation COM metadata factory class: the COM server is not installed, so creating it fails with "class not registered".
using System.Runtime.InteropServices;

namespace NMCoFoundationLib
{
    public class NMCFMediaObjectMetaDataFactoryClass : INMCFMediaObjectMetaDataFactory
    {
        public NMCFMediaObjectMetaDataFactoryClass()
        {
            throw new COMException("The NMCoFoundation metadata factory is not installed.", unchecked((int)0x80040154));
        }

        public INMCFMediaObjectMetaData CreateContainer()
        {
            throw new COMException("The NMCoFoundation metadata factory is not installed.", unchecked((int)0x80040154));
        }
    }
}
