/*
 * Code-behind for a WPF user control that has no logic of its own.
 */
using System.Windows;
using System.Windows.Controls;
using MITETOR.Utils.Client.Interface;

namespace MITETOR.WebCommunity.Export.View
{
  /// <summary>
  /// Interaktionslogik für AuthorizationView.xaml
  /// </summary>
  public partial class AuthorizationView : UserControl
  {
    public AuthorizationView()
    {
      // Builds the controls declared in the XAML.
      InitializeComponent();
    }

    
  }
}
