/*
 * Code-behind for a property panel user control; the constructor only loads its XAML layout.
 */
using System.Windows;
using System.Windows.Controls;
using MITETOR.Utils.Client.Tools;
using MITETOR.WebCommunity.Export.ViewModel.Interfaces;

namespace MITETOR.WebCommunity.Export.View
{
    public partial class YouTubePropertiesView : UserControl
    {
        public YouTubePropertiesView()
        {
            InitializeComponent();
        }
    }
}
