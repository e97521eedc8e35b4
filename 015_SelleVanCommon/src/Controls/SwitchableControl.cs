using System.Windows.Controls;

namespace SelleVan.Common
{
    /// <summary>
    /// Content control whose owner switches the shown content when its data context changes.
    /// </summary>
    public class SwitchableControl : ContentControl
    {
    }
}
