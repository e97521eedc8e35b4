using Ellemex.Recode.CommonContracts;

namespace Ellemex.Recode.Helper
{
    /// <summary>
    /// A view model that asks its view to move the focus to the default button.
    /// </summary>
    public interface IDefaultButtonFocus
    {
        event MoveFocusToDefaultButton MoveFocusToDefaultButtonEvent;

        void FireMoveFocusToDefaultButtonEvent(object sender, System.EventArgs args);
    }
}
