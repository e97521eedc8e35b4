using System.Windows.Controls;

namespace SelleVan.EditingUI
{
    public partial class EditProperty : UserControl
    {
        /// <summary>
        /// Properties panel view; its layout is defined in XAML.
        /// </summary>
        public EditProperty()
        {
            InitializeComponent();
        }
    }
}
