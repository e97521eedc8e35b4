/*
 * Base view model for an easy-mode track node in a view-model tree. It gives derived tracks the
 * current easy model's undo history and two empty virtual hooks for transitions and effects.
 * Disposal tears down every child node first.
 */
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using SelleVan.Editing;
using SelleVan.Common;
using SelleVan.Movie;
using SelleVan.Utilities.UndoRedo;
using SelleVan.AssetsManager;
using SelleVan.NVResources;

namespace SelleVan.EditingUI
{ 
    public class EasyModeTrackViewModel : TreeViewItemViewModel 
    {
      
        #region 构造函数
        public EasyModeTrackViewModel(TreeViewItemViewModel parent)
            : base(parent)
        {
        }
        #endregion    
        #region 属性
        public virtual SelleVan.Utilities.UndoRedo.History History
        {
            get
            {
                // This is read afresh on each access, so it follows whichever easy model is
                // current at that moment.
                return EditingViewSolution.EditViewModel.CurrentEasyModel.UndoHistory;
            }
        }
        #endregion

        #region  外部函数

        /// <summary>
        /// Does nothing at this level. The transition item commands call it between History.Start
        /// and Commit.
        /// </summary>
        public virtual void ApplyTransition(bool isAudio, ApplyTransitionType type, TransitionItem item)
        {
        }

        protected virtual void ApplyAllEffect(VisualItem appliedItem)
        {
        }

        #endregion
        #region 析构
        protected override void Dispose(bool disposing)
        {
            if (disposing == true)
            {
                // Walking backwards means that RemoveAt(i) never shifts the indices of children
                // not yet visited.
                for (int i = this.Children.Count - 1; i >= 0; i--)
                {
                    this.Children[i].Dispose();
                    this.Children.RemoveAt(i);
                }
            }
            base.Dispose(disposing);
        }
        #endregion
    }
}
