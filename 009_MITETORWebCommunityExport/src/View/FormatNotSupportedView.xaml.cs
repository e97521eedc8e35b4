/*
 * Code-behind for a WPF user control whose whole content is declared in XAML.
 */
using System.Windows;
using System.Windows.Controls;
using MITETOR.Utils.Client.Interface;

namespace MITETOR.WebCommunity.Export.View
{
  /// <summary>
  /// Interaktionslogik für FormatNotSupportedView.xaml
  /// </summary>
  public partial class FormatNotSupportedView : UserControl
  {
    public FormatNotSupportedView()
    {
      // Creates the controls declared in that XAML.
      InitializeComponent();
    }
  }
}
