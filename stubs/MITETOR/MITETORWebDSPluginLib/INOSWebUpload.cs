// Stand-in for the web plug-in's upload interface: uploads a stream or a file.
namespace MITETORWebDSPluginLib
{
    using System.Runtime.InteropServices.ComTypes;

    public interface INOSWebUpload
    {
        bool UploadStream(IStream stream, string fileName);
        bool Upload(string fileName);
    }
}
