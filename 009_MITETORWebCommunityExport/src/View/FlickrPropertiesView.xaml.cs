/*
 * Code-behind for a WPF user control that adds no behaviour beyond its XAML markup.
 */
using System.Windows;
using System.Windows.Controls;
using MITETOR.Utils.Client.Interface;

namespace MITETOR.WebCommunity.Export.View
{
  /// <summary>
  /// Interaktionslogik für FlickrPropertiesView.xaml
  /// </summary>
  public partial class FlickrPropertiesView : UserControl
  {
    public FlickrPropertiesView()
    {
      // Builds the XAML-declared controls.
      InitializeComponent();
    }
  }
}
