namespace SelleVan.EditingUI
{
    using System.Windows;
    using System.Windows.Controls;
    using SelleVan.Assets.Interface;
    using SelleVan.Common;
    using SelleVan.Editing;
    using SelleVan.EditingCore;
    using SelleVan.Hubtype;
    using SelleVan.Media.Interface;
    using SelleVan.Object.Interface;
    using SelleVan.SlideToVideo;
    using SelleVan.SlideToVideo.Resources;
    using SelleVan.Object;
    using SelleVan.Timeline.Interface;
    using SelleVan.Media;
    using SelleVan.Timeline;
    using SelleVan.Help;
    using SelleVan.Assets;
    using SelleVan.Assets.Interface.Model;
    using SelleVan.Selection;
    using SelleVan.Selection.Interface;
    using SelleVan.Timeline.ViewModels;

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
