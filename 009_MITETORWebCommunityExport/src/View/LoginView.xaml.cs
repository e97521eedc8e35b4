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

    /// <summary>
    /// A PasswordBox does not bind its password, so it is handed to the view model here.
    /// </summary>
    private void Password_Changed(object sender, RoutedEventArgs e)
    {
      var viewModel = DataContext as MITETOR.WebCommunity.Export.ViewModel.Interfaces.ILoginViewModel;
      if (viewModel != null) viewModel.Password = pwdPassword.Password;
    }
  }
}
