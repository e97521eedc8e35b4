/*
 * Shows a compatibility warning built from a resource string, with [OLD_EFFECT] replaced by the
 * given name; OK closes the dialog with DialogResult true.
 */
using System.Windows;
using Ellemex.Framework.UXLibrary.Controls;
using SelleVan.Common;
using SelleVan.NVResources;

namespace SelleVan.EditingUI
{
	public partial class CompatibleWarningDlg : ToolWindow
	{
    public CompatibleWarningDlg(string newEffect, string oldEffect)
    {
      this.InitializeComponent();
      this.Owner = AppSolution.MainWindow;
      string s = Strings.GetString("EditingUI.CompatibleWarning");
      s = s.Replace("[OLD_EFFECT]", oldEffect);
      // Turns the literal backslash-r-backslash-n text in the resource into real line breaks.
      s = s.Replace("\\r\\n", "\r\n");
      WarningMessage = s;
    }
    public string WarningMessage
    {
      get { return (string)GetValue(WarningMessageProperty); }
      set { SetValue(WarningMessageProperty, value); }
    }

    #region Dependency Property Definitions

    /// <summary>
    /// Registered as a dependency property so the XAML can bind to WarningMessage.
    /// </summary>
    public static readonly DependencyProperty WarningMessageProperty =
        DependencyProperty.Register(
        "WarningMessage",
        typeof(string),
        typeof(CompatibleWarningDlg),
        new UIPropertyMetadata(default(string)));

    #endregion

    #region Events Handle
    private void OKButton_Click(object sender, RoutedEventArgs e)
    {
      this.DialogResult = true;
      this.Close();
    }
    #endregion
  }
}
