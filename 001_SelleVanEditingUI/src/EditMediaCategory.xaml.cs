using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace SelleVan.EditingUI
{
    /// <summary>
    /// One tab of the media library (video, picture or audio): the assets of the group it is
    /// given as DataContext, under a filter bar whose width the tab headers leave room for.
    /// </summary>
    public partial class EditMediaCategory : UserControl
    {
        public static readonly DependencyProperty ActualFilterControlWidthProperty =
            DependencyProperty.Register("ActualFilterControlWidth", typeof(double), typeof(EditMediaCategory), new UIPropertyMetadata(0.0));

        public double ActualFilterControlWidth
        {
            get { return (double)GetValue(ActualFilterControlWidthProperty); }
            set { SetValue(ActualFilterControlWidthProperty, value); }
        }

        public EditMediaCategory()
        {
            InitializeComponent();

            // The filter bar's width flows one way into ActualFilterControlWidth.
            Binding widthBinding = new Binding("ActualWidth");
            widthBinding.Source = FilterContainer;
            widthBinding.Mode = BindingMode.OneWay;
            SetBinding(ActualFilterControlWidthProperty, widthBinding);
        }
    }
}
