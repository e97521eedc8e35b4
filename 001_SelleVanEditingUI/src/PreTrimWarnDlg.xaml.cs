/*
 * Modal dialog that offers two choices; either button sets DialogResult to true, records Overwrite
 * or Move, and closes the window, so CutType only carries a user choice after a true result.
 */
namespace SelleVan.EditingUI
{
  using System.Windows;
  using Ellemex.Framework.UXLibrary.Controls;

  public partial class PreTrimWarnDlg : ToolWindow
  {
    /// <summary>
    /// Holds the enum's default value until one of the buttons is clicked.
    /// </summary>
    private PreTrimCutType type;

    public PreTrimWarnDlg(Window owner)
    {
      InitializeComponent();
      Owner = owner;
    }

    private void OverwriteButton_Click(object sender, RoutedEventArgs e)
    {
      DialogResult = true;
      type = PreTrimCutType.Overwrite;
      Close();
    }

    private void MoveButton_Click(object sender, RoutedEventArgs e)
    {
      DialogResult = true;
      type = PreTrimCutType.Move;
      Close();
    }

    public PreTrimCutType CutType
    {
      get { return type; }
    }
  }
}
