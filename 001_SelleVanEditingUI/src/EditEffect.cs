using System.Windows;
using System.Windows.Controls;

namespace SelleVan.EditingUI
{
    /// <summary>
    /// The effects panel of the editing screen: the effect categories above (a tab each, shown by
    /// EditEffectCategory), the properties of the selected item below; the property part can be
    /// shown or hidden.
    /// </summary>
    public class EditEffect : UserControl
    {
        private readonly TabControl _categories = new TabControl { DisplayMemberPath = "Type" };
        private readonly ContentControl _properties = new ContentControl();
        private readonly RowDefinition _propertyRow = new RowDefinition();

        public EditEffect()
        {
            Grid grid = new Grid();
            grid.RowDefinitions.Add(new RowDefinition());
            grid.RowDefinitions.Add(_propertyRow);
            Grid.SetRow(_properties, 1);
            grid.Children.Add(_categories);
            grid.Children.Add(_properties);
            Content = grid;
            _categories.SetBinding(ItemsControl.ItemsSourceProperty, new System.Windows.Data.Binding("AllCategories"));
            _categories.ContentTemplate = new DataTemplate { VisualTree = new FrameworkElementFactory(typeof(EditEffectCategory)) };
        }

        /// <summary>
        /// The property panel shown under the categories.
        /// </summary>
        public object PropertyContent
        {
            get { return _properties.Content; }
            set { _properties.Content = value; }
        }

        public void ShowProperty()
        {
            _properties.Visibility = Visibility.Visible;
            _propertyRow.Height = new GridLength(1, GridUnitType.Star);
        }

        public void HideProperty()
        {
            _properties.Visibility = Visibility.Collapsed;
            _propertyRow.Height = GridLength.Auto;
        }
    }
}
