/*
 * Declares an attached ViewMode property of type AssetsViewMode, defaulting to Unknown, that can
 * be set on any DependencyObject and read through the static GetViewMode and SetViewMode
 * accessors.
 */
namespace SelleVan.EditingUI {
	using System.Windows;

    public static class AssetViewModeHelper {

        public static readonly DependencyProperty ViewModeProperty =
            DependencyProperty.RegisterAttached("ViewMode", typeof(AssetsViewMode), typeof(AssetViewModeHelper), new UIPropertyMetadata(AssetsViewMode.Unknown));

        public static AssetsViewMode GetViewMode(DependencyObject obj) {
            return (AssetsViewMode)obj.GetValue(ViewModeProperty);
        }

        public static void SetViewMode(DependencyObject obj, AssetsViewMode value) {
            obj.SetValue(ViewModeProperty, value);
        }
    }
}
