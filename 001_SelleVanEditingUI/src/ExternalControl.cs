/*
 * Gives callers a static path to the shared DurationSettings instance.
 */
namespace SelleVan.EditingUI
{
    public class ExternalControl
    {
        #region Properties

        public static DurationSettings DurationSettings
        {
            get { return EditingUI.DurationSettings.Instance; }
        }

        #endregion
    }
}
