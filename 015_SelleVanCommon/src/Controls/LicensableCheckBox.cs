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

        public static readonly DependencyProperty IsLimitedProperty = DependencyProperty.Register(
            "IsLimited", typeof(bool), typeof(LicensableCheckBox), new FrameworkPropertyMetadata(false));

        /// <summary>
        /// While the licence does not include the feature, a click only raises TriggerUpgrade and
        /// leaves the check as it is.
        /// </summary>
        public bool IsLimited
        {
            get { return (bool)GetValue(IsLimitedProperty); }
            set { SetValue(IsLimitedProperty, value); }
        }

        protected override void OnClick()
        {
            RaiseEvent(new RoutedEventArgs(TriggerUpgradeEvent, this));
            if (!IsLimited)
            {
                base.OnClick();
            }
        }
    }
}
