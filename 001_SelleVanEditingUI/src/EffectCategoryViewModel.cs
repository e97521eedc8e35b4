/*
 * Extends the effect palette's category tree node with a selected group (ShowGroup) and a list of
 * its groups (AllGroup). When ShowGroup changes, or the node loads with a group already set, the
 * palette's IsShowAll flag on the shared editing view model becomes true only if the selected
 * static group has the localized "All" name. AllGroup holds Children without the first child and
 * is rebuilt after each InitCategory. If nothing is selected on load, the first child becomes
 * ShowGroup.
 */
using SelleVan.AssetsManager;
using SelleVan.Common;
using SelleVan.NVResources;
using System.ComponentModel;
using System.Windows;
using System.Collections.ObjectModel;

namespace SelleVan.EditingUI
{
    class EffectCategoryViewModel : CategoryViewModel
    {
        public EffectCategoryViewModel(Category category, TreeViewItemViewModel parent) : base(category,parent)
        {
        }

        #region Properties

        /// <summary>
        /// Assigning ShowGroup runs OnShowGroupChanged, which keeps the palette's IsShowAll flag in
        /// step with the selection.
        /// </summary>
        public static readonly DependencyProperty ShowGroupProperty =
            DependencyProperty.Register("ShowGroup", typeof(TreeViewItemViewModel), typeof(CategoryViewModel), new UIPropertyMetadata(null,OnShowGroupChanged));
        /// <summary>
        /// 当前选择的节点对应的group
        /// </summary>
        public TreeViewItemViewModel ShowGroup
        {
            get { return (TreeViewItemViewModel)GetValue(ShowGroupProperty); }
            set { SetValue(ShowGroupProperty, value); }
        }

        /// <summary>
        /// 当前选择的节点改变的时候
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void OnShowGroupChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // Only effect category nodes drive the palette. A new value that is not a
            // StaticGroupViewModel, null included, leaves IsShowAll unchanged.
            if (sender is EffectCategoryViewModel)
            {
                var staticGroup = e.NewValue as StaticGroupViewModel;
                if (staticGroup != null)
                {
                    if (staticGroup.Name == Strings.AssetsManagerGroupAll)
                    {
                        //EditingViewSolution.EditViewModel是EditingView 中的ViewModel
                        EditingViewSolution.EditViewModel.EffectPaletteViewModel.IsShowAll = true;
                    }
                    else
                    {
                        EditingViewSolution.EditViewModel.EffectPaletteViewModel.IsShowAll = false;
                    }
                }                
            }
        }

        /// <summary>
        /// Created on the first read of AllGroup and dropped again in Dispose.
        /// </summary>
        private ObservableCollection<TreeViewItemViewModel> _allGroup;
        /// <summary>
        /// 子节点结合
        /// </summary>
        public ObservableCollection<TreeViewItemViewModel> AllGroup
        {
            get
            {
                if (_allGroup == null)
                {
                    _allGroup = new ObservableCollection<TreeViewItemViewModel>();
                    
                }
                return _allGroup;
            }
        }
        #endregion

        protected override void Onloaded(object sender)
        {
            // With a group already set, this applies the same IsShowAll rule as
            // OnShowGroupChanged. With none set and at least one child, it selects the first
            // child, and that assignment runs the change callback.
            if (ShowGroup != null)
            {
                var staticGroup = ShowGroup as StaticGroupViewModel;
                if (staticGroup != null)
                {
                    if (staticGroup.Name == Strings.AssetsManagerGroupAll)
                    {
                        //EditingViewSolution.EditViewModel是EditingView 中的ViewModel
                        EditingViewSolution.EditViewModel.EffectPaletteViewModel.IsShowAll = true;
                    }
                    else
                    {
                        EditingViewSolution.EditViewModel.EffectPaletteViewModel.IsShowAll = false;
                    }
                }
            }
            else
            {
                if (Children.Count > 0)
                {
                    ShowGroup = Children[0];
                }
            }
        }
        protected override void InitCategory(SelleVan.AssetsManager.Category category)
        {
            // The base initialization runs first, so AllGroup copies Children as they stand after
            // it.
            base.InitCategory(category);
            this.UpdateAllGroup();
        }

        /// <summary>
        /// Refills AllGroup from Children starting at index 1. With 4 children it receives children
        /// 1 to 3; with 1 child it ends empty but the notification is still raised; with 0 children
        /// there is no notification.
        /// </summary>
        public void UpdateAllGroup()
        {
            this.AllGroup.Clear();
            if (Children.Count >= 1)
            {
                //默认去掉第一个ALL,ALL节点查询索引成本高
                for (int i = 1; i < Children.Count; i++)
                {
                    this.AllGroup.Add(Children[i]);                    
                }
                OnPropertyChanged("AllGroup");
            }
        }

        /// <summary>
        /// After the base disposal, the list is cleared and released. A later read of AllGroup
        /// would create a new empty list.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            //释放资源
            if (_allGroup != null)
            {
                _allGroup.Clear();
                _allGroup = null;
            }
        }
    }
}
