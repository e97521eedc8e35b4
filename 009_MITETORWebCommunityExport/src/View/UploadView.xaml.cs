/*
 * A WPF user control that calls ViewDidLoad on its data context once loaded, if the data context
 * implements IViewModel.
 */
using System.Windows;
using System.Windows.Controls;
using MITETOR.Utils.Client.Interface;

namespace MITETOR.WebCommunity.Export.View
{
  /// <summary>
  /// Interaktionslogik für UploadView.xaml
  /// </summary>
  public partial class UploadView : UserControl
  {
    private void Window_Loaded(object sender, RoutedEventArgs e)
    {
      if (DataContext == null) return; 
      // A DataContext of any other type is ignored, so no call is made.
      if (DataContext is IViewModel)
      {
        ((IViewModel)DataContext).ViewDidLoad();
      }
    }

    public UploadView()
    {
      InitializeComponent();
    }
  }
}
