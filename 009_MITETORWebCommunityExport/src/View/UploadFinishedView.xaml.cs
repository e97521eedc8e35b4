/*
 * Code-behind for a WPF user control whose content comes only from its XAML markup.
 */
using System.Windows;
using System.Windows.Controls;
using MITETOR.StringResources;
using MITETOR.WebCommunity.Core;

namespace MITETOR.WebCommunity.Export.View
{
  /// <summary>
  /// Interaktionslogik für UploadFinishedView.xaml
  /// </summary>
  public partial class UploadFinishedView : UserControl
  {
    public UploadFinishedView()
    {
      // Builds the XAML-declared controls.
      InitializeComponent();
    }
  }
}
