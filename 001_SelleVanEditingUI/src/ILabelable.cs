/*
 * Color labeling with WPF brushes: a settable Label2, a read-only SelectedLabel, ChangeLabel to
 * apply one and UpdateSelectedLabel to refresh.
 */
using System.Windows.Media;

namespace SelleVan.EditingUI
{
    public interface ILabelable
    {
        System.Windows.Media.Brush Label2 { get; set; }

        System.Windows.Media.Brush SelectedLabel { get; }

        bool IsSourceFileExist { get; }

        void ChangeLabel(System.Windows.Media.Brush brush);

        void UpdateSelectedLabel();
    }
}
