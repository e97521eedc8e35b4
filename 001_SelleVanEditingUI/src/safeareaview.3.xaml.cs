using System.Windows;
using System.Windows.Controls;

namespace SelleVan.EditingUI
{
    public partial class SafeAreaView : UserControl
    {
        /// <summary>
        /// Only loads the XAML; this view keeps no state of its own.
        /// </summary>
        public SafeAreaView()
        {
            InitializeComponent();
        }
    }
}
