using System.Collections.ObjectModel;
using Ellemex.Recode.Helper;
using Ellemex.Recode.Resources;

namespace Ellemex.Recode.ViewModels
{
    /// <summary>
    /// A checkbox in a tree (the options' warnings): checking the parent checks its children.
    /// </summary>
    public class CheckboxTreeItemBase : NotifyPropertyBase
    {
        private bool _isChecked;

        public CheckboxTreeItemBase(string titleKey, CheckboxTreeItemBase parent)
        {
            Title = StringLoader.Load(titleKey);
            Parent = parent;
            Children = new ObservableCollection<CheckboxTreeItemBase>();
            if (parent != null)
            {
                parent.Children.Add(this);
            }
        }

        public string Title { get; private set; }
        public CheckboxTreeItemBase Parent { get; private set; }
        public ObservableCollection<CheckboxTreeItemBase> Children { get; private set; }

        public bool IsChecked
        {
            get { return _isChecked; }
            set
            {
                _isChecked = value;
                foreach (CheckboxTreeItemBase child in Children)
                {
                    child.IsChecked = value;
                }
                ReportPropertyChanged("IsChecked");
            }
        }

        /// <summary>
        /// Writes the checkbox to where it came from (nothing for a plain node).
        /// </summary>
        public virtual void Save()
        {
        }
    }
}
