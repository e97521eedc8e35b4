/*
 * Code-behind for a WPF user control whose content comes only from its XAML.
 */
using System.Windows;
using System.Windows.Controls;
using MITETOR.Utils.Client.Interface;
using MITETOR.StringResources;

namespace MITETOR.WebCommunity.Export.View
{
  /// <summary>
  /// Interaktionslogik für CommunityPlaceholderView.xaml
  /// </summary>
  public partial class CommunityPlaceholderView : UserControl
  {
    public CommunityPlaceholderView()
    {
      // Creates the controls declared in the XAML.
      InitializeComponent();
    }
  }
}
