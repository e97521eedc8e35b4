/*
 * Code-behind for a WPF user control that adds no behaviour beyond its XAML markup.
 */
using System.Windows;
using System.Windows.Controls;
using MITETOR.Utils.Client.Interface;

namespace MITETOR.WebCommunity.Export.View
{
  /// <summary>
  /// Interaktionslogik für FacebookPropertiesView.xaml
  /// </summary>
  public partial class FacebookPropertiesView : UserControl
  {
    public FacebookPropertiesView()
    {
      // Builds the XAML-declared controls.
      InitializeComponent();
    }
  }
}
