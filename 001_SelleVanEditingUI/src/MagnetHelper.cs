/*
 * Snaps dragged timeline items to nearby positions of the timeline, its markers, items and key
 * frames by comparing each dragged item's start and end edge with a cached, time-sorted list of
 * snap targets. Both GetMagnetOffset overloads clear the previous indicators, build the target
 * list if it is missing, record each in-range edge once, sort the edges by time and let each edge
 * search the targets from a shared advancing index. The smallest resulting shift is converted to
 * UI units and added to the offset, and each edge with that shift shows its indicators.
 * ClearMagnetCache forces the targets to be rebuilt on the next call.
 */
#pragma warning disable
// $file = "Source/SelleVan.EditingUI/MagnetHelper.cs"
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using SelleVan.Common;

namespace SelleVan.EditingUI
{
    /// <summary>
    /// 磁性吸附功能的帮助类。
    /// 使用Magent功能的类必须持有MagnetHelper类，并选择合适的地方调用方法以更新所持有MagnetHelper类里的辅助信息，
    /// 这些合适的地方应该是被Magnet的对象变动时，或者Magnet的TO集合发生变动时.
    /// 
    /// detail: 新增get magnet TO集合时添加的对象，如果对象有遮罩，添加它的关键帧: EffectItemViewModel ; audio change property key frams:  RubberBanding
    /// 		magnet FROM集合只针对当前选中的Item.
    /// </summary>
    public class MagnetHelper
    {
        /// <summary>
        /// Snap targets flattened to one entry per position and sorted by time. Either
        /// GetMagnetOffset builds this list on first use, and it is reused until ClearMagnetCache
        /// sets it back to null, so its UIPosition values stay at the zoom that was current when it
        /// was built.
        /// </summary>
        private List<MagneticToItem<long>> _magnetToList = null;
        /// <summary>
        /// Dragged edges from the latest GetMagnetOffset call, each with its own search result;
        /// kept between calls so ClearMagnetAdorners can hide the indicators of the last snap.
        /// </summary>
        private List<MagneticFromItem<long>> magnetFromList = null;
        /// <summary>
        /// 清空吸附显示
        /// </summary>
        public void ClearMagnetAdorners()
        {
            if (this.magnetFromList != null && this.magnetFromList.Count > 0)
            {
                foreach (MagneticFromItem<long> magent in this.magnetFromList)
                {
                    // Only edges that found a target have indicators to hide; false leaves the
                    // timeline insert line as it is.
                    if (magent.MagnetItem.IsMagnetAvailable)
                    {
                        magent.MagnetItem.UnAdorn(false);
                    }
                }
                // The list object is kept and reused; GetMagnetOffset only allocates it while it
                // is still null.
                this.magnetFromList.Clear();
            }
        }


        /// <summary>
        /// 对移动/复制/粘贴类操作获取磁性吸附新的offset
        /// </summary>
        /// <param name="offset">offset: 用于吸附计算的UI坐标</param>
        /// <param name="originalOffset">originalOffset: OnMove事件回传原始坐标</param>
        /// <param name="minimalOffset">minimalOffset: OnMove事件计算所得新坐标</param>
        /// <returns>0:不能吸附; 大于0:新的offset</returns>
        public double GetMagnetOffset(double offset, double originalOffset, double minimalOffset, List<VisualItemViewModel> selectItems, TrackOperateMode mode)
        {
            //Timeline
            TimelineViewModel timeline = (TimelineViewModel)EditingViewSolution.EditViewModel.CurrentTimeline;
            // With no current timeline the result is 0.0, unlike the later early exits, which hand
            // back the unchanged offset.
            if (timeline == null)
                return 0.0;

            //初始位置（如果无法吸附，newOffset = originalOffset）
            double newOffset = offset;
            //如果可以吸附，或者不开启吸附功能，这里会给出合适的位置
            double magnetOffset = offset;

            //偏移量[主拖放点的目标偏移量-拖放选择起始偏移量]
            double offsetValue = offset - originalOffset;

            //缩放系数
            double zoom = timeline.Zoom;
            //将UI坐标系offset转换为逻辑坐标系Position，结构与_magnetToList中的参考项一致
            long magentPos = TimeLineConstant.ConvertUIWidthToTime(timeline.Zoom, offsetValue);

            //清空现存_magnetFromList,Adorners
            ClearMagnetAdorners();
            if (this.magnetFromList == null)
            {
                this.magnetFromList = new List<MagneticFromItem<long>>();
            }

            //计算界面Timeline可见区域的可能的逻辑位置界限
            double horPosMin = double.MinValue;
            double horPosMax = double.MaxValue;
            Rect rect = timeline.TimelineViewOffset;
            // Edges outside the visible area may not snap; when the view rectangle is empty the
            // bounds stay unlimited.
            if (rect != Rect.Empty)
            {
                horPosMin = rect.X;
                horPosMax = rect.X + rect.Width;
            }

            // Built lazily once and then reused, so item changes are only seen after
            // ClearMagnetCache.
            if (this._magnetToList == null)
            {
                //创建磁性吸附目标集
                List<IMagneticObject<long>> timebarObjs = MagnetHelper.GetMagneticObjectsOnTimeBar();
                List<IMagneticObject<long>> timelineObjs = MagnetHelper.GetMagneticObjectsOnTimeline();
                // The timeline with its chapter markers, and the timeline's items with their
                // markers, transitions and key frames, are merged before being flattened and
                // sorted by time.
                List<IMagneticObject<long>> magneticObjs = (from o in timebarObjs
                                                            select o).Concat(from o in timelineObjs
                                                                             select o).ToList<IMagneticObject<long>>();
                this._magnetToList = GetSortedMagneticToItems(magneticObjs, zoom);
            }

            // With no targets nothing can snap, so the offset is returned unchanged with the old
            // indicators already cleared above.
            if (this._magnetToList.Count <= 0)
            {
                return magnetOffset;
            }

            //计算吸附位置有效区域的上下界限
            double ui_minOffset = TimeLineConstant.ConvertTimeToUIWidth(zoom, _magnetToList[0].Position) - TimeLineConstant.SNAP_DISTANCE;
            // Edges are only considered within one snap distance of the first and last target,
            // since nothing further out can reach any target; the lower bound is clamped to 0.
            double ui_maxOffset = TimeLineConstant.ConvertTimeToUIWidth(zoom, _magnetToList[_magnetToList.Count - 1].Position) + TimeLineConstant.SNAP_DISTANCE;
            ui_minOffset = (ui_minOffset >= 0.0) ? ui_minOffset : 0.0;

            //单item diff
            foreach (VisualItemViewModel item in selectItems)
            {
                // Start and end edges are tested separately, so an item can contribute one, both
                // or neither.
                bool advanceSide = false;
                bool backSide = false;

                double ui_oldOffsetWithGap = TimeLineConstant.ConvertTimeToUIWidth(zoom, item.StartTime);
                // Each edge is tracked twice: in time units for deduplication, sorting and the
                // final shift, and in UI units for the distance test against the targets' UI
                // positions.
                long magnetPosWithUIGap = item.StartTime + magentPos;
                double ui_durationUnit = TimeLineConstant.ConvertTimeToUIWidth(zoom, item.Duration);
                long magnetdurationPosWithUIGap = item.StartTime + item.Duration + magentPos;

                // For example, an item drawn at UI 200 and 50 wide, dragged 30 to the right, gives
                // UI edges at 230 and 280.
                double ui_newOffsetWithGap = ui_oldOffsetWithGap + offsetValue;
                double ui_newdurationPosWithGap = ui_oldOffsetWithGap + ui_durationUnit + offsetValue;

                //过滤掉边界以外点
                if (ui_newOffsetWithGap >= ui_minOffset && ui_newOffsetWithGap <= ui_maxOffset)
                    if (ui_newOffsetWithGap >= horPosMin && ui_newOffsetWithGap <= horPosMax)
                        advanceSide = true;
                if (ui_newdurationPosWithGap >= ui_minOffset && ui_newdurationPosWithGap <= ui_maxOffset)
                    if (ui_newdurationPosWithGap >= horPosMin && ui_newdurationPosWithGap <= horPosMax)
                        backSide = true;

                // An edge whose time position is already recorded is skipped, so several items
                // lined up at one time produce a single edge and a single search; each new edge
                // gets its own MagnetedItems to hold its result.
                if (advanceSide || backSide)
                {
                    //record
                    if (advanceSide && !(magnetFromList.Exists(i1 => i1.Position == magnetPosWithUIGap)))
                        this.magnetFromList.Add(new MagneticFromItem<long>(magnetPosWithUIGap, ui_newOffsetWithGap, new MagnetedItems(timeline)));
                    if (backSide && !(magnetFromList.Exists(i1 => i1.Position == magnetdurationPosWithUIGap)))
                        this.magnetFromList.Add(new MagneticFromItem<long>(magnetdurationPosWithUIGap, ui_newdurationPosWithGap, new MagnetedItems(timeline)));
                }
            }

            //CONNECTED item diff
            magnetFromList.Sort(delegate(MagneticFromItem<long> i1, MagneticFromItem<long> i2)
            {
                // Sorting edges by time lets each search resume where the previous edge stopped
                // instead of rescanning the targets from the start.
                return (i1.Position).CompareTo(i2.Position);
            });

            //单个最优吸附位置
            long magnetOutput = long.MaxValue;
            // magnetOutput starts at long.MaxValue as the no-snap marker; indexsorted is fed back
            // after each search, having been moved past targets too far left for the previous edge
            // and so for any later, further-right edge.
            int indexsorted = 0;
            foreach (MagneticFromItem<long> din in magnetFromList)
            {
                din.MagnetItem.ReBuildList(din.UIPosition, horPosMin, horPosMax, this._magnetToList, indexsorted, out indexsorted);
                //如果可以吸附
                if (din.MagnetItem.IsMagnetAvailable && (Math.Abs(magnetOutput) > Math.Abs(din.MagnetItem.MagnetPosition - din.Position)))
                {
                    // The shift is target time minus edge time: an edge at 1000 snapping to a
                    // target at 1040 gives +40. Only a strictly smaller shift replaces the current
                    // one, so among equal shifts the earliest edge in time order wins.
                    magnetOutput = din.MagnetItem.MagnetPosition - din.Position;
                }
            }

            //源不满足吸附条件
            if (magnetOutput == long.MaxValue)
            {
                // No edge found a target, so the offset is returned unchanged.
                return magnetOffset;
            }
            //修改offset
            magnetOffset += TimeLineConstant.ConvertTimeToUIWidth(timeline.Zoom, magnetOutput);

            //offset是否小于minimalOffset
            if (DoubleUtilities.LessThan(magnetOffset, minimalOffset))
            {
                // If snapping would pull the offset below minimalOffset, the snap is dropped and
                // the input offset is returned with no indicators shown.
                return newOffset;
            }

            //显示吸附
            foreach (MagneticFromItem<long> din in magnetFromList)
            {
                // Every edge whose own shift equals the winning one shows its indicators, so two
                // edges snapping at once both highlight their targets; edges that found a
                // different target stay hidden.
                if (magnetOutput == (din.MagnetItem.MagnetPosition - din.Position))
                    din.MagnetItem.Adorn(false);
            }

            return magnetOffset;
        }

        /// <summary>
        /// 对添加类菜单操作获取磁性吸附新的offset
        /// </summary>
        /// <param name="addItems">List of dragging item draw properties</param>
        /// <returns>0:不能吸附; 大于0:新的offset</returns>
        public double GetMagnetOffset(double offset, List<DraggingItem> addItems, TrackOperateMode mode)
        {
            //Timeline
            TimelineViewModel timeline = (TimelineViewModel)EditingViewSolution.EditViewModel.CurrentTimeline;
            // Same 0.0 result as the move overload when there is no timeline.
            if (timeline == null)
                return 0.0;

            //初始位置（如果无法吸附，newOffset = originalOffset）
            double newOffset = offset;
            //如果可以吸附，或者不开启吸附功能，这里会给出合适的位置
            double magnetOffset = offset;

            //偏移量[主拖放点的目标偏移量-拖放选择起始偏移量]
            double offsetValue = offset;

            // Here the offset itself is the drag distance, since added items have no original
            // position; each item's StartOffset and Duration are UI values measured from it.
            double zoom = timeline.Zoom;

            //将UI坐标系offset转换为逻辑坐标系Position，结构与_magnetToList中的参考项一致
            long magentPos = TimeLineConstant.ConvertUIWidthToTime(timeline.Zoom, offsetValue);

            //清空现存_magnetFromList,Adorners
            ClearMagnetAdorners();
            if (this.magnetFromList == null)
            {
                this.magnetFromList = new List<MagneticFromItem<long>>();
            }

            //计算界面Timeline可见区域的可能的逻辑位置界限
            double horPosMin = double.MinValue;
            double horPosMax = double.MaxValue;
            Rect rect = timeline.TimelineViewOffset;
            if (rect != Rect.Empty)
            {
                horPosMin = rect.X;
                horPosMax = rect.X + rect.Width;
            }

            if (this._magnetToList == null)
            {
                //创建磁性吸附目标集
                List<IMagneticObject<long>> timebarObjs = MagnetHelper.GetMagneticObjectsOnTimeBar();
                List<IMagneticObject<long>> timelineObjs = MagnetHelper.GetMagneticObjectsOnTimeline();
                List<IMagneticObject<long>> magneticObjs = (from o in timebarObjs
                                                            select o).Concat(from o in timelineObjs
                                                                             select o).ToList<IMagneticObject<long>>();
                this._magnetToList = GetSortedMagneticToItems(magneticObjs, zoom);
            }

            // No targets: the offset is returned unchanged.
            if (this._magnetToList.Count <= 0)
            {
                return magnetOffset;
            }

            //计算吸附位置有效区域的上下界限
            double ui_minOffset = TimeLineConstant.ConvertTimeToUIWidth(zoom, _magnetToList[0].Position) - TimeLineConstant.SNAP_DISTANCE;
            double ui_maxOffset = TimeLineConstant.ConvertTimeToUIWidth(zoom, _magnetToList[_magnetToList.Count - 1].Position) + TimeLineConstant.SNAP_DISTANCE;
            ui_minOffset = (ui_minOffset >= 0.0) ? ui_minOffset : 0.0;


            //单item diff
            foreach (DraggingItem item in addItems)
            {
                bool advanceSide = false;
                bool backSide = false;

                double ui_oldOffsetWithGap, ui_durationUnit;
                // For example, StartOffset 20, Duration 100 and offset 300 give UI edges at 320
                // and 420.
                ui_oldOffsetWithGap = item.StartOffset + offset;
                ui_durationUnit = item.StartOffset + item.Duration + offset;

                //过滤掉边界以外点
                if (ui_oldOffsetWithGap >= ui_minOffset && ui_oldOffsetWithGap <= ui_maxOffset)
                    if (ui_oldOffsetWithGap >= horPosMin && ui_oldOffsetWithGap <= horPosMax)
                        advanceSide = true;
                if (ui_durationUnit >= ui_minOffset && ui_durationUnit <= ui_maxOffset)
                    if (ui_durationUnit >= horPosMin && ui_durationUnit <= horPosMax)
                        backSide = true;

                long magnetPosWithUIGap, magnetdurationPosWithUIGap;
                if (advanceSide || backSide)
                {
                    // The time positions are built from the start offset, the width and the drop
                    // offset, each converted to time separately and then added.
                    long midPos = TimeLineConstant.ConvertUIWidthToTime(timeline.Zoom, item.StartOffset);
                    magnetPosWithUIGap = midPos + magentPos;
                    //record
                    if (advanceSide && !(magnetFromList.Exists(i1 => i1.Position == magnetPosWithUIGap)))
                        this.magnetFromList.Add(new MagneticFromItem<long>(magnetPosWithUIGap, ui_oldOffsetWithGap, new MagnetedItems(timeline)));
                    long mypos = TimeLineConstant.ConvertUIWidthToTime(timeline.Zoom, item.Duration);
                    magnetdurationPosWithUIGap = midPos + mypos + magentPos;
                    if (backSide && !(magnetFromList.Exists(i1 => i1.Position == magnetdurationPosWithUIGap)))
                        this.magnetFromList.Add(new MagneticFromItem<long>(magnetdurationPosWithUIGap, ui_durationUnit, new MagnetedItems(timeline)));
                }
            }

            magnetFromList.Sort(delegate(MagneticFromItem<long> i1, MagneticFromItem<long> i2)
            {
                return (i1.Position).CompareTo(i2.Position);
            });

            //最优吸附位置
            long magnetOutput = long.MaxValue;
            int indexsorted = 0;
            foreach (MagneticFromItem<long> din in magnetFromList)
            {
                din.MagnetItem.ReBuildList(din.UIPosition, horPosMin, horPosMax, this._magnetToList, indexsorted, out indexsorted);
                //如果可以吸附
                if (din.MagnetItem.IsMagnetAvailable && (Math.Abs(magnetOutput) > Math.Abs(din.MagnetItem.MagnetPosition - din.Position)))
                {
                    magnetOutput = din.MagnetItem.MagnetPosition - din.Position;
                }

            }

            //源不满足吸附条件
            if (magnetOutput == long.MaxValue)
            {
                // newOffset still equals the input offset; unlike the move overload there is no
                // minimalOffset check.
                return newOffset;
            }
            //修改offset
            magnetOffset += TimeLineConstant.ConvertTimeToUIWidth(timeline.Zoom, magnetOutput);
            
            //显示吸附
            foreach (MagneticFromItem<long> din in magnetFromList)
            {
                // Same highlighting rule as the move overload: every edge matching the winning
                // shift is adorned.
                if (magnetOutput == (din.MagnetItem.MagnetPosition - din.Position))
                    din.MagnetItem.Adorn(false);
            }

            return magnetOffset;
        }

        /// <summary>
        /// 如果资源有变动（需要重新构建Magnet To List时) 应尽快释放缓存
        /// </summary>
        public void ClearMagnetCache()
        {
            if(this._magnetToList!=null)
            {
                this._magnetToList.Clear();
            }
            // Setting the field to null, not just emptying it, is what makes the next
            // GetMagnetOffset rebuild the targets; an empty non-null list would instead make every
            // call return without snapping.
            this._magnetToList=null;
        }

        /// <summary>
        /// Collects the time bar's snap sources: the current timeline itself and each of its
        /// chapter markers, or null when there is no current timeline.
        /// </summary>
        internal static List<IMagneticObject<long>> GetMagneticObjectsOnTimeBar()
        {
            TimelineViewModel timelineViewMode = (TimelineViewModel)EditingViewSolution.EditViewModel.CurrentTimeline;

            if (timelineViewMode == null)
                return null;

            List<IMagneticObject<long>> list = new List<IMagneticObject<long>>();
            list.Add(timelineViewMode);
            if (timelineViewMode.ChapterMarkers != null)
            {
                foreach (ChapterMarkerViewModel magnetObj in timelineViewMode.ChapterMarkers)
                {
                    list.Add(magnetObj);
                }
            }
            return list;
        }

        /// <summary>
        /// Collects snap sources from every item on the current timeline, or null without a
        /// timeline. A first pass adds each item, its clip markers when it reports having them, and
        /// an audio item's beat markers; a second pass adds, for source items, fade transitions
        /// that are valid and visible, key frames of effects with key frames enabled, and for audio
        /// items the key frames of rubber-banding effects in their base effects.
        /// </summary>
        internal static List<IMagneticObject<long>> GetMagneticObjectsOnTimeline()
        {
            TimelineViewModel timelineViewMode = (TimelineViewModel)EditingViewSolution.EditViewModel.CurrentTimeline;

            if (timelineViewMode == null)
                return null;

            List<IMagneticObject<long>> list = new List<IMagneticObject<long>>();
            List<VisualItemViewModel> itemList = timelineViewMode.GetAllItems();
            if (itemList != null)
            {
                foreach (VisualItemViewModel subItem in itemList)
                {
                    list.Add(subItem);
                    if (subItem.IsHasClipMarker)
                    {
                        foreach (ClipMarkerViewModel clipMarkerItem in subItem.ClipMarkers)
                        {
                            list.Add(clipMarkerItem);
                        }
                    }

                    if (subItem is AudioItemViewModel)
                    {
                        foreach (BeatMarkerViewModel clipMarkerItem in (subItem as AudioItemViewModel).BeatMarkers)
                        {
                            list.Add(clipMarkerItem);
                        }
                    }
                }

                //use more information for connection target creation
                foreach (VisualItemViewModel il in itemList)
                {
                    var visPropItem = il as SourceItemViewModel;
                    if (visPropItem != null)
                    {
                        if (visPropItem.FadeInTransition != null && visPropItem.FadeInTransition.IsValid && visPropItem.FadeInTransition.IsVisible)
                            list.Add(visPropItem.FadeInTransition);
                        if (visPropItem.FadeOutTransition != null && visPropItem.FadeOutTransition.IsValid && visPropItem.FadeOutTransition.IsVisible) 
                             list.Add(visPropItem.FadeOutTransition); 
                        if (visPropItem.EffectsViewList != null)
                        {
                            foreach (EffectItemViewModel eachEffect in visPropItem.EffectsViewList)
                            {
                                if (eachEffect.IsKeyFrameEnable)
                                {
                                    foreach (KeyFramePropertyViewModel eachKeyFrame in eachEffect.KeyFrames)
                                    {
                                        list.Add(eachKeyFrame);
                                    }
                                }
                            }
                        }

                        if (visPropItem is AudioItemViewModel)
                        {
                            foreach (EffectItemViewModel eachAudioEffect in visPropItem.ReadOnlyBaseEffects)
                            {
                                var beff = eachAudioEffect as RubberBandingViewModel;
                                if (beff != null && beff.IsKeyFrameEnable && beff.IsRubberBandingView)
                                {
                                    foreach (KeyFramePropertyViewModel eachKeyFrame in beff.KeyFrames)
                                    {
                                    list.Add(eachKeyFrame);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Expands each object's position list into one entry per position, recording the time, its
        /// UI position at the given zoom and the owning object, then sorts all entries by time.
        /// Objects returning a null list add nothing; several entries can share one object or one
        /// time.
        /// </summary>
        internal static List<MagneticToItem<long>> GetSortedMagneticToItems(List<IMagneticObject<long>> magneticObjs, double zoom)
        {
            List<MagneticToItem<long>> magneticToList =
                        new List<MagneticToItem<long>>();
            foreach (IMagneticObject<long> subMagnet in magneticObjs)
            {
                List<long> posList = subMagnet.GetMagnetPosList();
                if (posList != null)
                {
                    foreach (long pos in posList)
                    {
                        double uiPos = TimeLineConstant.ConvertTimeToUIWidth(zoom, pos);
                        magneticToList.Add(new MagneticToItem<long>(pos, uiPos, subMagnet));
                    }
                }
            }
            magneticToList.Sort(delegate(MagneticToItem<long> m1, MagneticToItem<long> m2)
            {
                return m1.Position.CompareTo(m2.Position);
            });

            return magneticToList;
        }

        /// <summary>
        /// Finds the target nearest to inputPos, a UI position, among targets from startIndex
        /// onward that lie within [minOffset, maxOffset] and within SNAP_DISTANCE of it, and
        /// returns that target's time or -1. It relies on the list being sorted: the scan stops at
        /// the first target beyond maxOffset or more than SNAP_DISTANCE to the right.
        /// </summary>
        internal static long SelectMagnetTargets(double inputPos, double minOffset, double maxOffset,
                                             List<MagneticToItem<long>> magneticToItems, int startIndex, out List<IMagneticObject<long>> magnetTargets, out int nextIndex)
        {
            magnetTargets = new List<IMagneticObject<long>>();
            nextIndex = startIndex;
            // A null list or an out-of-range start index yields -1 with no targets and nextIndex
            // left at startIndex.
            if (magneticToItems == null || startIndex < 0 || startIndex >= magneticToItems.Count)
                return -1;

            double searchedDistance = -1;
            long magnetPosition = -1;

            for (int i = startIndex; i < magneticToItems.Count; ++i)
            {
                long candiPosition = magneticToItems[i].Position;
                double candiOffset = magneticToItems[i].UIPosition;
                IMagneticObject<long> candiMagnetObj = magneticToItems[i].MagnetObj;

                // Targets below minOffset are skipped without moving nextIndex.
                if (!(candiOffset < minOffset))
                {
                    if ((candiOffset) > maxOffset)
                        break;
                    
                    double offsetDiff = candiOffset - inputPos;

                    if (offsetDiff > TimeLineConstant.SNAP_DISTANCE)
                        break;
                    // A target too far left for this input is also too far left for any later
                    // input further right, so nextIndex moves past it for the next caller.
                    if (offsetDiff < -TimeLineConstant.SNAP_DISTANCE)
                        nextIndex = i + 1;

                    double distance = Math.Abs(offsetDiff);
                    // With a snap distance of 5 and inputPos 100, targets at UI 90, 98 and 103 go
                    // as follows: 90 only advances nextIndex, 98 is picked at distance 2, and 103
                    // at distance 3 is not closer, so the time of the 98 target is returned.
                    if (distance <= TimeLineConstant.SNAP_DISTANCE)
                    {
                        if (searchedDistance == -1)
                        {
                            searchedDistance = distance;
                            magnetPosition = candiPosition;
                            magnetTargets.Add(candiMagnetObj);
                        }
                        else if (distance < searchedDistance)
                        {
                            searchedDistance = distance;
                            magnetPosition = candiPosition;
                            magnetTargets.Clear();
                            magnetTargets.Add(candiMagnetObj);
                        }
                        else if (distance == searchedDistance && candiPosition == magnetPosition && !magnetTargets.Contains(candiMagnetObj))
                        {
                            // At an equal distance the first position found is kept; only objects
                            // at that exact time are added, each once, so all of them get their
                            // indicator shown.
                            magnetTargets.Add(candiMagnetObj);
                        }
                    }
                }
            }

            // Stays -1 when no target was within the snap distance, which callers read as no snap.
            return magnetPosition;
        }


        /// <summary>
        /// 遍历所有的磁力对象，搜索其中哪些可以与当前对象吸附到一起
        /// </summary>
        /// <param name="inputPos">两个对象的TimeBarPos的差值</param>
        /// <param name="magneticObjs">磁力对象列表</param>
        /// <param name="magnetTargets">输出满足磁力对象列表的磁力对象</param>
        /// <returns>需要移动的距离。只有当前对象认为available（也就是：有可以吸附到的邻近对象）才需要调用这里的结果</returns>
        internal static long SelectMagnetTargets(double inputPos, List<IMagneticObject<long>> magneticObjs, out List<IMagneticObject<long>> magnetTargets)
        {
            // Unlike the indexed overload this scans every position of every object, converting
            // each to UI units at the current zoom, with no range limits and no reliance on order;
            // the same nearest-wins and tie rules apply.
            TimelineViewModel timelineViewMode = (TimelineViewModel)EditingViewSolution.EditViewModel.CurrentTimeline;
            magnetTargets = new List<IMagneticObject<long>>();

            // -1 without a current timeline, since its zoom is needed for the conversion.
            if (timelineViewMode == null)
                return -1;

            double searchedDistance = -1;
            long magnetPosition = -1;

            if (magneticObjs != null)
            {
                foreach (IMagneticObject<long> magObj in magneticObjs)
                {
                    List<long> posList = magObj.GetMagnetPosList();
                    if (posList != null)
                    {
                        foreach (long candiPosition in posList)
                        {
                            double distance = Math.Abs(TimeLineConstant.ConvertTimeToUIWidth(timelineViewMode.Zoom, candiPosition) - inputPos);
                            if (distance <= TimeLineConstant.SNAP_DISTANCE)
                            {
                                if (searchedDistance == -1)
                                {
                                    searchedDistance = distance;
                                    magnetPosition = candiPosition;
                                    magnetTargets.Add(magObj);
                                }
                                else if (distance < searchedDistance)
                                {
                                    searchedDistance = distance;
                                    magnetPosition = candiPosition;
                                    magnetTargets.Clear();
                                    magnetTargets.Add(magObj);
                                }
                                else if (distance == searchedDistance && candiPosition == magnetPosition && !magnetTargets.Contains(magObj))
                                {
                                    magnetTargets.Add(magObj);
                                }
                            }
                        }
                    }
                }
            }

            return magnetPosition;
        }


    }
}
