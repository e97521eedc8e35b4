namespace Ellemex.Recode.Helper
{
    /// <summary>
    /// Holds the disc recorders a copy to disc uses while the program runs.
    /// </summary>
    public static class BurnHelper
    {
        private static object _recorders;

        /// <summary>
        /// Lets go of the recorders at exit.
        /// </summary>
        public static void ReleaseStaticObjects()
        {
            _recorders = null;
        }
    }
}
