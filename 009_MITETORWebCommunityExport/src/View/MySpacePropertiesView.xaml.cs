using System.Windows;
using System.Windows.Controls;
using MITETOR.Utils.Client.Interface;

namespace MITETOR.WebCommunity.Export.View
{
  /// <summary>
  /// Interaktionslogik für MySpacePropertiesView.xaml
  /// </summary>
  public partial class MySpacePropertiesView : UserControl
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="MySpacePropertiesView"/> class.
    /// </summary>
    public MySpacePropertiesView()
    {
      // Assigns txtCommonTags, cmbCategory, cmbLanguage and chkPrivacy; all are null before this
      // call returns.
      InitializeComponent();
    }
  }
}
