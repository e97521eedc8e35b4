using System.Windows;
using System.Windows.Controls;
using MITETOR.Utils.Client.Interface;
using MITETOR.WebCommunity.Export.ViewModel;
using MITETOR.StringResources;
using MITETOR.WebCommunity.Core;

namespace MITETOR.WebCommunity.Export.View
{
  /// <summary>
  /// Interaktionslogik für LoginView.xaml
  /// </summary>
  public partial class LoginView : UserControl
  {
    /// <summary>
    /// Its XAML defines an empty Grid, so this class exposes no named controls.
    /// </summary>
    public LoginView()
    {
      InitializeComponent();
    }
  }
}
