using System.Windows;
using System.Windows.Controls;
using MITETOR.Utils.Client.Interface;

namespace MITETOR.WebCommunity.Export.View
{
  /// <summary>
  /// Interaktionslogik für MediaItemView.xaml
  /// </summary>
  public partial class MediaItemView : UserControl
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="MediaItemView"/> class.
    /// </summary>
    public MediaItemView()
    {
      // Assigns lbMediaItems, which stays null until this call returns.
      InitializeComponent();
    }
  }
}
