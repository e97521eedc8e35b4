// Stand-in for the licence system's content licence checker: checks licensed content packages; with no licence no check runs, so there is nothing to stop.
namespace Ellemex.License
{
    public class ContentLicenseChecker
    {
        private static readonly ContentLicenseChecker _instance = new ContentLicenseChecker();

        public static ContentLicenseChecker Instance
        {
            get { return _instance; }
        }

        private ContentLicenseChecker()
        {
        }

        /// <summary>
        /// Whether the licensed picture-in-picture content pack is missing: no pack is installed here.
        /// </summary>
        public bool IsPiPMissing()
        {
            return true;
        }

        /// <summary>
        /// Download link of the missing pack; none is known (WebLinkId.None).
        /// </summary>
        public int MissingPiPId
        {
            get { return (int)WebLinkId.None; }
        }

        /// <summary>Ends the content checks at program exit; none is running.</summary>
        public void DeInit()
        {
        }
    }
}
