using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Microsoft.VisualBasic.FileIO;
using SelleVan.Commands;
using SelleVan.Common;
using SelleVan.MediaBrowserPane;
using SelleVan.ProjectData;
using SelleVan.EditingCenter;
using SelleVan.EditingUI.Control;
using SystemExtension;
using SelleVanResources;
using SelleVan.Logic.ProjectData;
using SelleVan.ChapterEditorPane;
using SelleVan.ProjectData;
using SelleVan.AppServices;
using SelleVan.EditingUI.Strategy;
using SelleVan.EditingUI.ControlItem;
using NVCommon.Model;

namespace SelleVan.EditingUI
{
    /// <summary>
    /// Interaction logic for EditAssetTemplateThumbnailView.xaml
    /// </summary>
    public partial class EditAssetTemplateThumbnailView : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// InitializeComponent loads the XAML, which names ThumbnailGroup and attaches its Loaded
        /// handler.
        /// </summary>
        public EditAssetTemplateThumbnailView()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Runs when ThumbnailGroup raises Loaded, as wired in the XAML.
        /// </summary>
        private void ThumbnailGroup_Loaded(object sender, RoutedEventArgs e)
        {
            System.Console.WriteLine("loaded");
        }
    }
}
