// Stand-in for the licence system's entry point: checks for and loads the licence of an application; there is no licence, so none is loaded.
namespace Ellemex.License
{
    public static class Global
    {
        /// <summary>The application's licence, or null: no licence is installed.</summary>
        public static IApplicationLicense CheckAndInitLicense(EllemexApplicationId applicationId)
        {
            return null;
        }
    }
}
