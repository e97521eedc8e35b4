using System.ComponentModel;
using System.Windows;

namespace Ellemex.Recode.Helper
{
    /// <summary>
    /// Tells whether the code runs inside a designer (no application objects are made there).
    /// </summary>
    public static class DesignerSupport
    {
        public static bool IsInDesignMode { get; private set; }

        public static void Initialize()
        {
            IsInDesignMode = DesignerProperties.GetIsInDesignMode(new DependencyObject());
        }
    }
}
