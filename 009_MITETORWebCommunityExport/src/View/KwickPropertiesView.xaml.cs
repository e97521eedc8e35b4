/*
 * Code-behind for a WPF user control that has no logic of its own.
 */
using System.Windows;
using System.Windows.Controls;
using MITETOR.Utils.Client.Interface;

namespace MITETOR.WebCommunity.Export.View
{
  /// <summary>
  /// Interaktionslogik für KwickPropertiesView.xaml
  /// </summary>
  public partial class KwickPropertiesView : UserControl
  {
    public KwickPropertiesView()
    {
      // Builds the XAML-declared controls.
      InitializeComponent();
    }
  }
}
