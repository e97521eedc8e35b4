// Stand-in for the AppFormat COM library's detection result: the application type of a disc.
namespace AppFormatCOM.Interop
{
    public interface IAppFormat
    {
        AppTypes ApplicationType { get; }
    }
}
