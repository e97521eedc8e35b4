// Stand-in for the AppFormat COM library's detection result class: the application type found on a disc.
namespace AppFormatCOM.Interop
{
    public class AppFormat : IAppFormat
    {
        public AppFormat(AppTypes applicationType)
        {
            ApplicationType = applicationType;
        }

        public AppTypes ApplicationType { get; private set; }
    }
}
