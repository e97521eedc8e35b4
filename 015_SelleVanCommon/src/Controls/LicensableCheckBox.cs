using System.Windows;
using System.Windows.Controls;

namespace SelleVan.Common
{
    /// <summary>
    /// Check box of a licensed feature: every click first raises TriggerUpgrade, so the owner can
    /// check the licence and show the upgrade message.
    /// </summary>
    public class LicensableCheckBox : CheckBox
    {
        public static readonly RoutedEvent TriggerUpgradeEvent = EventManager.RegisterRoutedEvent(
            "TriggerUpgrade", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(LicensableCheckBox));

        public event RoutedEventHandler TriggerUpgrade
        {
            add { AddHandler(TriggerUpgradeEvent, value); }
            remove { RemoveHandler(TriggerUpgradeEvent, value); }
        }

        protected override void OnClick()
        {
            RaiseEvent(new RoutedEventArgs(TriggerUpgradeEvent, this));
            base.OnClick();
        }
    }
}
