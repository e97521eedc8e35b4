// Stand-in for the AppFormat COM library's detection result class: the application type found on a disc.
namespace AppFormatCOM.Interop
{
    public class AppFormat : IAppFormat
    {
        public AppTypes ApplicationType { get; }
    }
}
