using System.Windows.Controls;

namespace SelleVan.Common
{
    /// <summary>
    /// ItemsControl the editor's thumbnail and track lists are built on.
    /// </summary>
    public class AutomationItemsControl : ItemsControl
    {
    }
}
