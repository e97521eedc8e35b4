/*
 * Code-behind for a WPF user control that builds its XAML-defined content when constructed and
 * writes "loaded" to the console whenever the thumbnail group element raises its Loaded event.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Microsoft.VisualBasic.FileIO;
using SelleVan.Common;

namespace SelleVan.EditingUI
{
    /// <summary>
    /// Interaction logic for EditAssetTemplateThumbnailView.xaml
    /// </summary>
    public partial class EditAssetTemplateThumbnailView : System.Windows.Controls.UserControl
    {
        public EditAssetTemplateThumbnailView()
        {
            // Builds the elements declared in the XAML; the Loaded handler can only fire after
            // this.
            this.InitializeComponent();
        }

        private void ThumbnailGroup_Loaded(object sender, RoutedEventArgs e)
        {
            System.Console.WriteLine("loaded");
        }
    }
}
