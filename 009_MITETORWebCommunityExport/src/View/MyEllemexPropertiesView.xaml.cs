using System.Windows;
using System.Windows.Controls;
using MITETOR.Utils.Client.Interface;

namespace MITETOR.WebCommunity.Export.View
{
  /// <summary>
  /// Interaktionslogik für MyEllemexPropertiesView.xaml
  /// </summary>
  public partial class MyEllemexPropertiesView : UserControl
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="MyEllemexPropertiesView"/> class.
    /// </summary>
    public MyEllemexPropertiesView()
    {
      // Assigns txtCommonTags, cmbCategory and cmbLanguage; each is null before this call returns.
      InitializeComponent();
    }
  }
}
