/*
 * A language picker. It lists the display names of all neutral cultures, sorted and
 * multi-selectable. The caller sets PreselectedStrings to mark earlier choices, shows the dialog,
 * and after a true result calls GetSelectionList. That list keeps the earlier choices in their old
 * order and appends new ones. Languages are matched only by their display text.
 */
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Ellemex.Recode.Helper.SubOptions;
using Ellemex.Recode.Resources;

namespace Ellemex.Recode.Dialogs
{
    /// <summary>
    /// Picks the languages preselected when a DVD is imported (audio or subtitles), in the order
    /// they are picked.
    /// </summary>
    public class DVDLanguageSelection : Window
    {
        private readonly ListBox _languages = new ListBox { SelectionMode = SelectionMode.Multiple, Height = 300 };
        private ObservableCollection<StringListItemWithDeleteButton> _preselected = new ObservableCollection<StringListItemWithDeleteButton>();

        public DVDLanguageSelection()
        {
            Title = StringLoader.Load("idsDVDLanguageSelection");
            SizeToContent = SizeToContent.WidthAndHeight;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            // A culture with an empty Name is the invariant culture, which is left out.
            // DisplayName depends on the UI language, so the stored values must use the same text
            // to match.
            foreach (CultureInfo culture in CultureInfo.GetCultures(CultureTypes.NeutralCultures).Where(c => !string.IsNullOrEmpty(c.Name)).OrderBy(c => c.DisplayName))
            {
                _languages.Items.Add(culture.DisplayName);
            }
            Button ok = new Button { Content = StringLoader.Load("idsOk"), IsDefault = true };
            // OK always returns true, even when no language is selected.
            ok.Click += (s, e) => DialogResult = true;
            Button cancel = new Button { Content = StringLoader.Load("idsCancel"), IsCancel = true };
            StackPanel buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            buttons.Children.Add(ok);
            buttons.Children.Add(cancel);
            StackPanel panel = new StackPanel { Margin = new Thickness(10) };
            panel.Children.Add(_languages);
            panel.Children.Add(buttons);
            Content = panel;
        }

        /// <summary>
        /// The languages already chosen; they show selected.
        /// </summary>
        public ObservableCollection<StringListItemWithDeleteButton> PreselectedStrings
        {
            get { return _preselected; }
            set
            {
                // Null is turned into an empty collection, so GetSelectionList can always
                // enumerate it.
                _preselected = value ?? new ObservableCollection<StringListItemWithDeleteButton>();
                _languages.SelectedItems.Clear();
                foreach (StringListItemWithDeleteButton item in _preselected)
                {
                    // Values not found in the list are not selected; they stay in the preselected
                    // collection but drop out of GetSelectionList, because it keeps only selected
                    // values.
                    if (_languages.Items.Contains(item.Value))
                    {
                        _languages.SelectedItems.Add(item.Value);
                    }
                }
            }
        }

        /// <summary>
        /// The chosen languages: those chosen before, in their order, then the newly chosen ones.
        /// </summary>
        public ObservableCollection<StringListItemWithDeleteButton> GetSelectionList()
        {
            // The current selection as display strings, in the order held by SelectedItems.
            var selected = _languages.SelectedItems.Cast<string>().ToList();
            var result = new ObservableCollection<StringListItemWithDeleteButton>();
            // Earlier choices still selected keep their old order: with [German, French]
            // preselected, deselecting French and adding Spanish gives [German, Spanish].
            foreach (StringListItemWithDeleteButton item in _preselected.Where(p => selected.Contains(p.Value)))
            {
                // New item objects are created, so the result shares no items with the preselected
                // collection.
                result.Add(new StringListItemWithDeleteButton(item.Value));
            }
            // Values not chosen before are appended in SelectedItems order.
            foreach (string language in selected.Where(l => !_preselected.Any(p => p.Value == l)))
            {
                result.Add(new StringListItemWithDeleteButton(language));
            }
            return result;
        }
    }
}
