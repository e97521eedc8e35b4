/*
 * A 0..1 slider that starts from GenericPlaybackController._volume and writes every change back to
 * that static field.
 */
using System.Windows.Controls;
using System.Windows.Data;
using Ellemex.Recode.Helper;

namespace Ellemex.Recode.Controls
{
    /// <summary>
    /// A small volume slider (0 to 1) for the preview.
    /// </summary>
    public class SmallVolumeBar : UserControl
    {
        internal Slider volumeSlider;

        public SmallVolumeBar()
        {
            // SmallChange 0.05 gives 20 steps across the range.
            volumeSlider = new Slider { Minimum = 0, Maximum = 1, SmallChange = 0.05, LargeChange = 0.2, Width = 100, Value = GenericPlaybackController._volume };
            volumeSlider.ValueChanged += (s, e) => GenericPlaybackController._volume = e.NewValue;
            Content = volumeSlider;
        }
    }
}
