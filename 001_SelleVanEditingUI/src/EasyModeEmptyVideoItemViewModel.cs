/*
 * Models an empty slot in a video track, built with a null model and a cross transition. Its start
 * is derived from the video item just before it, its duration is always 1, and it never reports
 * itself as selected.
 */
using SelleVan.Common;
using SelleVan.Editing;
using SelleVan.NVResources;
using System;

namespace SelleVan.EditingUI
{
    public class EasyModeEmptyVideoItemViewModel : EasyModeNoEasyItemViewModel
    {
        private long _duration;

        public EasyModeEmptyVideoItemViewModel(TreeViewItemViewModel parent)
            : base(null, parent)
        {
            TransitionType = TransitionType.Cross;
        }

        /// <summary>
        /// Scans the children from the last one down to index 1 for an empty item and uses the
        /// child just before it. For example, a previous item starting at 2000 with duration 500
        /// gives 2500. With at most one child, or no empty item past index 0, the result is 0.
        /// </summary>
        public override long StartTime
        {
            get
            {
                long result = 0;
                if (ParentTrack.Children.Count > 1)
                {
                    int iCount = ParentTrack.Children.Count;
                    for (int i = iCount - 1; i > 0; i--)
                    {
                        if (ParentTrack.Children[i] as EasyModeEmptyVideoItemViewModel != null)
                        {
                            var preMaterialItemviewModel = ParentTrack.Children[i - 1] as EasyModeVideoItemViewModel;
                            result = preMaterialItemviewModel.StartTime + preMaterialItemviewModel.Duration;
                            break;
                        }
                    }
                }
                else
                {
                    result = 0;
                }

                return result;
            }
            set
            {
                // The start time is only derived, so any write throws.
                throw new InvalidOperationException("StartTime of InsertStoryboardItem is readonly");
            }
        }

        public override long Duration
        {
            get
            {
                return 1;
            }
            set
            {
            }
        }

        /// <summary>
        /// Always reports false and ignores assignments, so the slot never shows as selected.
        /// </summary>
        public override bool IsSelected
        {
            get
            {
                return false;
            }
            set
            {
            }
        }
    }
}
