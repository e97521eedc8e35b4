/*
 * Caps how often the scale UI tooltip is shown, using a counter stored in the editing
 * configuration that NeedsToShow reads and Showed increments.
 */
using System.Windows;
using System.Windows.Controls;
using SelleVan.Editing;

namespace SelleVan.EditingUI
{
    internal class ScaleUIToolTipHelper
    {
        private static readonly int MAX_SHOWED_TIMES = 20;

        private static SelleVan.Common.EditingSection EditingConfig
        {
            get { return EditingSolution.Configuration.Editing; }
        }

        public static bool NeedsToShow()
        {
            // The comparison is strict, so a count of exactly 20 still returns true.
            if (EditingConfig.ScaleUIToolTipTimes > MAX_SHOWED_TIMES)
            {
                return false;
            }
            return true;
        }

        public static void Showed()
        {
            ++EditingConfig.ScaleUIToolTipTimes;
        }
    }
}
