using Ellemex.Framework.UXLibrary.Controls;

namespace SelleVan.EditingUI
{
    /// <summary>
    /// Asks in which mode (express or advanced) an imported Windows Live Movie Maker project opens;
    /// WlmmProjectDlgViewModel binds itself to it and records the choice.
    /// </summary>
    public partial class OpenWlmmProjectDlg : ToolWindow
    {
        public OpenWlmmProjectDlg()
        {
            InitializeComponent();
        }
    }
}
