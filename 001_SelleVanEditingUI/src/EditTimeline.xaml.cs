namespace SelleVan.EditingUI
{
    using System.Windows;
    using System.Windows.Controls;
    using SelleVan.Assets.Interface;
    using SelleVan.Common;
    using SelleVan.Editing;
    using SelleVan.Assets;

    public partial class EditTimeline : UserControl
    {
        /// <summary>
        /// Code-behind only loads the XAML; the view has no logic of its own here.
        /// </summary>
        public EditTimeline()
        {
            InitializeComponent();
        }
    }
}
