/*
 * Plays the ProgressAnimation storyboard only while the control is visible: it starts the
 * storyboard when the control becomes visible and stops it when the control is hidden.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace SelleVan.EditingUI
{
    /// <summary>
    /// Interaction logic for ProgressIndicator.xaml
    /// </summary>
    public partial class ProgressIndicator : UserControl
    {
        public ProgressIndicator()
        {
            InitializeComponent();
        }

        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            Storyboard storyboard = this.FindResource("ProgressAnimation") as Storyboard;
            if (storyboard != null)
            {
                bool oldValue = (bool)e.OldValue;
                bool newValue = (bool)e.NewValue;
                // Only a real change of visibility starts or stops the storyboard.
                if(newValue && !oldValue)
                {
                    storyboard.Begin();
                }
                else if(!newValue && oldValue)
                {
                    storyboard.Stop();
                }
            }
        }
    }
}
