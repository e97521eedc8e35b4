using System;

namespace Ellemex.Recode.ViewModels
{
    /// <summary>
    /// A warning in the options: checked means the warning is shown. It is read from and saved to
    /// the warning's "quiet" option (quiet = not checked).
    /// </summary>
    public class WarningMessageItem : CheckboxTreeItemBase
    {
        private readonly Action<bool> _setQuiet;

        public WarningMessageItem(string titleKey, bool quiet, Action<bool> setQuiet, CheckboxTreeItemBase parent)
            : base(titleKey, parent)
        {
            _setQuiet = setQuiet;
            IsChecked = !quiet;
        }

        public override void Save()
        {
            _setQuiet(!IsChecked);
        }
    }
}
