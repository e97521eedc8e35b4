using SelleVan.Common;
using SelleVan.Editing;

namespace SelleVan.EditingUI
{
    /// <summary>
    /// The text shown over an easy-mode clip: the text item of the text track that crosses the clip,
    /// or none.
    /// </summary>
    public class EasyModeTextItemViewModel : EasyModeVisualItemViewModel
    {
        public EasyModeTextItemViewModel(VisualItem item, TreeViewItemViewModel parent)
            : base(item, parent)
        {
        }

        public void SetTextItem(VisualItem item)
        {
            DataModel = item;
        }

        private EasyModeVisualItemViewModel Clip
        {
            get { return Parent as EasyModeVisualItemViewModel; }
        }

        /// <summary>
        /// Where the text starts showing over its clip.
        /// </summary>
        public long MarkIn
        {
            get
            {
                if (DataModel == null || Clip == null)
                {
                    return 0;
                }
                return System.Math.Max(DataModel.StartTime, Clip.StartTime);
            }
        }

        /// <summary>
        /// Where the text stops showing over its clip.
        /// </summary>
        public long MarkOut
        {
            get
            {
                if (DataModel == null || Clip == null)
                {
                    return 0;
                }
                return System.Math.Min(DataModel.StartTime + DataModel.Duration, Clip.StartTime + Clip.Duration);
            }
        }

        /// <summary>
        /// True when the clip under the text hosts a picture-in-picture group.
        /// </summary>
        public bool IsPipHostItem
        {
            get { return Clip != null && Clip.IsPiP; }
        }

        /// <summary>
        /// The text's range over the clip is told again after the clip moved or changed length.
        /// </summary>
        public void Update()
        {
            OnPropertyChanged("MarkIn");
            OnPropertyChanged("MarkOut");
            OnPropertyChanged("IsValid");
        }
    }
}
