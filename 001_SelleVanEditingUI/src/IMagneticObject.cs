/*
 * For positions of type T, lists magnet positions, shows or hides an indicator for an action, and
 * exposes whether it is shown.
 */
using System.Collections.Generic;

namespace SelleVan.EditingUI
{
    public interface IMagneticObject<T>
    {
        List<T> GetMagnetPosList();

        void ShowMagnetIndicator(T magnetedPos, TimelineMagnetAction action);

        void HideMagnetIndicator(TimelineMagnetAction action);

        bool IsShowMagnetIndicator
        {
            get;
            set;
        }
    }
}
