/*
 * Registers a bool attached property, AllowsTransparencyOnXP, on WindowHelper, with static Get and
 * Set accessors so it can be used with attached-property syntax. Both accessors throw
 * ArgumentNullException on a null target.
 */
using System;
using System.Windows;

namespace SelleVan
{
    public static class WindowHelper
    {
        public static readonly DependencyProperty AllowsTransparencyOnXPProperty = DependencyProperty.RegisterAttached(
            "AllowsTransparencyOnXP"
            , typeof(bool)
            , typeof(WindowHelper));

        public static bool GetAllowsTransparencyOnXP(DependencyObject target)
        {
            if (target == null)
            {
                throw new ArgumentNullException("target");
            }
            // The property is registered without metadata, so unset targets return false.
            return (bool)target.GetValue(AllowsTransparencyOnXPProperty);
        }

        public static void SetAllowsTransparencyOnXP(DependencyObject target, bool value)
        {
            if (target == null)
            {
                throw new ArgumentNullException("target");
            }
            target.SetValue(AllowsTransparencyOnXPProperty, value);
        }
    }
}
