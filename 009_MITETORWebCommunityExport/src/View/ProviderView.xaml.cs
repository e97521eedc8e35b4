/*
 * Code-behind for a WPF user control with no logic of its own.
 */
using System.Windows;
using System.Windows.Controls;

namespace MITETOR.WebCommunity.Export.View
{
  /// <summary>
  /// Interaktionslogik für ProviderView.xaml
  /// </summary>
  public partial class ProviderView : UserControl
  {
    public ProviderView()
    {
      // Loads the XAML content.
      InitializeComponent();
    }
  }
}
