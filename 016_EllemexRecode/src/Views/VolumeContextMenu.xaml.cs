/*
 * Passes the volume bar's slider to the base menu as its WheelControlledSlider. The static
 * constructor runs DesignerSupport.Initialize before the first instance is created.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using Ellemex.Recode.Controls;
using Ellemex.Recode.Helper;

namespace Ellemex.Recode.Views
{
    /// <summary>
    /// Interaction logic for VolumeContextMenu.xaml
    /// </summary>
    public partial class VolumeContextMenu : MouseWheelSliderContextMenu
    {

        static VolumeContextMenu()
        {
            DesignerSupport.Initialize();
        }

        public VolumeContextMenu()
        {
            InitializeComponent();

            WheelControlledSlider = volumeBar.volumeSlider;
        }
    }
}
