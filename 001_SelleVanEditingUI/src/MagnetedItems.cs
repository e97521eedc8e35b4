/*
 * Holds the snap result for one dragged point: the time it should snap to, or -1 when none, the
 * target objects at that time, and the timeline used to draw the insert line. A ReBuildList
 * overload fills the result, Adorn and UnAdorn show or hide the targets' indicators at that time,
 * and Clear resets it. MagneticToItem and MagneticFromItem pair a time with its UI position and
 * either a target object or such a result.
 */
#pragma warning disable
// $file = "Source/SelleVan.EditingUI/MagnetedItems.cs"
using System.Collections.Generic;
using System.Linq;

namespace SelleVan.EditingUI
{
    /// <summary>
    /// 对象，也就是磁力FROM对象
    /// </summary>
    public class MagnetedItems
    {
        /// <summary>
        /// -1 marks no snap and matches what both MagnetHelper.SelectMagnetTargets overloads return
        /// when nothing is in range.
        /// </summary>
        private const long InvalidPosition = -1;

        #region Props
        private long _magnetPosition = InvalidPosition;
        private TimelineViewModel _timeline = null;
        private List<IMagneticObject<long>> _magnetList = null;
        /// <summary>
        /// 可以吸附
        /// </summary>
        public bool IsMagnetAvailable
        {
            get
            {
                return (this._magnetPosition!= InvalidPosition);
            }
        }
        /// <summary>
        /// 吸附位置
        /// </summary>
        public long MagnetPosition
        {
            get
            {
                return this._magnetPosition;
            }
        }
        #endregion

        #region Constructor
        /// <summary>
        /// 构造函数1：timeline对象
        /// </summary>
        /// <param name="viewModel"></param>
        public MagnetedItems(TimelineViewModel viewModel)
        {
            this._timeline = viewModel;
            this._magnetPosition = InvalidPosition;
            this._magnetList = new List<IMagneticObject<long>>();
        }

        /// <summary>
        /// 构造函数2：clip对象
        /// </summary>
        /// <param name="viewModel"></param>
        public MagnetedItems(VisualItemViewModel viewModel)
        {
            // A null clip leaves the timeline null, which only turns off the insert-line handling
            // in Adorn and UnAdorn.
            if (viewModel != null)
                this._timeline = viewModel.FindParent<TimelineViewModel>();
            this._magnetPosition = InvalidPosition;
            this._magnetList = new List<IMagneticObject<long>>();
        }
        #endregion
        #region Methods

        /// <summary>
        /// 清空列表
        /// </summary>
        public void Clear()
        {
            this._magnetList.Clear();
            this._magnetPosition = InvalidPosition;

        }

        /// <summary>
        /// Gathers a fresh target set on every call instead of using MagnetHelper's cache, then
        /// searches it by mouse time.
        /// </summary>
        public void ReBuildList(TimelineViewModel timeline, long mousePosition)
        {
            List<IMagneticObject<long>> timebarObjs = MagnetHelper.GetMagneticObjectsOnTimeBar();
            List<IMagneticObject<long>> timelineObjs = MagnetHelper.GetMagneticObjectsOnTimeline();
            List<IMagneticObject<long>> magneticObjs = (from o in timebarObjs
                                                        select o).Concat(from o in timelineObjs
                                                                         select o).ToList<IMagneticObject<long>>();

            ReBuildList(timeline, mousePosition, magneticObjs);
        }

        /// <summary>
        /// 重建列表ActualTime (TimelineViewModel专用)
        /// </summary>
        /// <param name="timeline"></param>
        /// <param name="mousePosition"></param>
        /// <param name="list"></param>
        public void ReBuildList(TimelineViewModel timeline, long mousePosition, List<IMagneticObject<long>> list)
        {
            Clear();
            // The mouse time is converted to UI units at the timeline's zoom before comparing; the
            // out argument replaces _magnetList with the list the search creates.
            long magentInput = MagnetHelper.SelectMagnetTargets(TimeLineConstant.ConvertTimeToUIWidth(timeline.Zoom, mousePosition), list, out this._magnetList);
            if (magentInput != InvalidPosition)
            {
                this._magnetPosition = magentInput;
            }
            else
            {
                this._magnetPosition = InvalidPosition;
            }

        }

        /// <summary>
        /// 重建列表ActualTime (clip专用)
        /// </summary>
        /// <param name="mousePosition"></param>
        /// <param name="minOffset"></param>
        /// <param name="maxOffset"></param>
        /// <param name="list"></param>
        /// <param name="startIndex"></param>
        /// <param name="nextIndex"></param>
        public void ReBuildList(double mousePosition, double minOffset, double maxOffset, List<MagneticToItem<long>> list, int startIndex, out int nextIndex)
        {
            Clear();
            int localStartIndex = startIndex;
            // startIndex and nextIndex carry the shared scan position through MagnetHelper's loop
            // over its time-sorted edges.
            long magentInput = MagnetHelper.SelectMagnetTargets(mousePosition, minOffset, maxOffset, list, localStartIndex, out this._magnetList, out nextIndex);
            if (magentInput != InvalidPosition)
            {
                this._magnetPosition = magentInput;
            }
            else
            {
                this._magnetPosition = InvalidPosition;
            }
        }
        #endregion

        #region Adorners on off 
        public void Adorn()
        {
            Adorn(true);
        }

        /// <summary>
        /// Indicators are drawn on every target at the snapped time; with showTimelineCatchLine the
        /// timeline also moves its dragging line to that time's UI position and shows the insert
        /// line.
        /// </summary>
        public void Adorn(bool showTimelineCatchLine)
        {
            foreach (IMagneticObject<long> magObj in this._magnetList)
            {
                magObj.ShowMagnetIndicator(this._magnetPosition, TimelineMagnetAction.Normal);
            }

            //show timeline catch line
            if (showTimelineCatchLine)
            {
                TimelineViewModel timeline = this._timeline;
                if (timeline != null)
                {
                    timeline.TimelineEventHelper.UpdateDraggingLine(TimeLineConstant.ConvertTimeToUIWidth(timeline.Zoom, this._magnetPosition), new List<double>());
                    timeline.TimelineEventHelper.SetInsertLineVisibility(true);
                }
            }
        }

        /// <summary>
        /// Hides the indicator on each target that is currently showing one; MagnetHelper passes
        /// false, so clearing its snaps never hides the insert line.
        /// </summary>
        public void UnAdorn(bool hideTimelineCatchLine)
        {
            foreach (IMagneticObject<long> magObj in this._magnetList)
            {
                if (magObj.IsShowMagnetIndicator)
                {
                    magObj.HideMagnetIndicator(TimelineMagnetAction.Normal);
                }
            }
            //hide timeline catch line
            if (hideTimelineCatchLine)
            {
                TimelineViewModel timeline = this._timeline;
                if (timeline != null)
                    timeline.TimelineEventHelper.SetInsertLineVisibility(false);
            }
        }

        public void UnAdorn()
        {
            UnAdorn(true);
        }

        #endregion
    }


    /// <summary>
    /// One snap target point: a time position, its UI position computed at the zoom when the target
    /// list was built, and the object to highlight if it is chosen.
    /// </summary>
    public class MagneticToItem<T>
    {
        public T Position;
        public double UIPosition;
        public IMagneticObject<T> MagnetObj;

        public MagneticToItem(T pos, double uiPos, IMagneticObject<T> obj)
        {
            this.Position = pos;
            this.UIPosition = uiPos;
            this.MagnetObj = obj;
        }
    }

    /// <summary>
    /// One dragged edge: its time position after the move, its UI position used for the distance
    /// test, and the MagnetedItems that receives its search result.
    /// </summary>
    public class MagneticFromItem<T>
    {
        public T Position;
        public double UIPosition;
        public MagnetedItems MagnetItem;

        public MagneticFromItem(T pos, double uiPos, MagnetedItems item)
        {
            this.Position = pos;
            this.UIPosition = uiPos;
            this.MagnetItem = item;
        }
    }
}
