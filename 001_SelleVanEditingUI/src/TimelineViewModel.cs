/*
 * Connects the timeline's command objects to this view model. RegisterCommand pairs each
 * TimelineCommands entry, plus one GeneralCommands entry, with an execute delegate and an
 * enablement delegate, and keys each pair to this instance's hash code. Most execute delegates
 * unwrap the command parameter (a VisualItem, TrackOperateMode, bool, string or AddTrackType) and
 * forward it to methods elsewhere in the view model. The cut, paste and delete commands fall back
 * to TrackOperateMode.Auto when no mode is given. Enablement delegates read view-model flags or
 * Can/IsCan predicates when they are queried, so they reflect the current selection, tool and
 * zoom. Some handlers also raise CanExecuteChanged on related commands, wrap model edits in
 * UndoHistory Start/Commit, and notify the guide and analytics helpers after acting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using SelleVan.Common;
using SelleVan.Editing;
using SelleVan.Movie;
using SelleVan.Movie.Interface;
using System.Windows.Controls;
using Ellemex.License;

namespace SelleVan.EditingUI
{
    public partial class TimelineViewModel : TreeViewItemViewModel  ,IMagneticObject<long>, IMovieView
    {
        /// <summary>
        /// Binds every manual-mode command in one pass. Each RegisterOnlyCommand call takes
        /// GetHashCode() as the key, so the handlers are tied to this view model instance. The
        /// enablement lambdas capture this instance and are evaluated on each query, not at
        /// registration time.
        /// </summary>
        private void RegisterCommand()
        {
            #region Manual Mode

            // The parameter is ignored. Enablement comes only from IsCanRemoveEmptyTrack.
            TimelineCommands.RemoveEmptyTrackCommand.RegisterOnlyCommand(GetHashCode(), new DelegateCommand<object>(delegate
                                                                                                                        {
                                                                                                                            RemoveEmptyTrack();
                                                                                                                        }, delegate(object param)
                                                                                                                           {
                                                                                                                               return IsCanRemoveEmptyTrack;
                                                                                                                           }));

            TimelineCommands.UndoRidBlackBarsCommand.RegisterOnlyCommand(GetHashCode(), new DelegateCommand<object>(
                delegate(object param)
                {
                    // The parameter is the clip being targeted. Anything that is not a VisualItem,
                    // including null, makes the command do nothing, so the guide and analytics
                    // calls below are skipped too.
                    if (param is VisualItem)
                    {
                        // The clip is changed first, and the guide and analytics calls happen only
                        // afterwards.
                        UndoRidBlackBars(param as VisualItem);
                        //Guide
                        int guidecomponent_number = 0;
                        string guide_contex = "";
                        // The guide selection has three branches: portrait projects, then
                        // manual-mode landscape projects, then every other mode. Between the
                        // branches only the second and fifth arguments differ. The other arguments
                        // come from the zero and empty-string locals above.
                        if (TimelineSettingHelper.IsPortraitVideoProject)
                        {
                            EllemexGuideHelper.Instance.Select(2, 1, guidecomponent_number, guidecomponent_number, 1, guidecomponent_number, guide_contex, guide_contex);
                        }
                        else
                        {
                            if (EditingViewSolution.CurrentMovieMode == MovieMode.Manual)
                                EllemexGuideHelper.Instance.Select(2, 2, guidecomponent_number, guidecomponent_number, 2, guidecomponent_number, guide_contex, guide_contex);
                            else
                                EllemexGuideHelper.Instance.Select(2, 3, guidecomponent_number, guidecomponent_number, 3, guidecomponent_number, guide_contex, guide_contex);
                        }

                        // Each use sends two analytics events: the specific action first, then a
                        // generic editing event. The same generic event is repeated in the
                        // handlers below.
                        GAnalyticsHelper.Instance.TrackEvent("Level 2", "Undo RBB to one clip", "Editing", "Editing screen");

                        GAnalyticsHelper.Instance.TrackEvent("Level 1", "Editing", "General", "Editing screen");
                    }
                },
                delegate(object param)
                {
                    return IsUndoRidBlackBarsEnable;
                }));

            // Enablement of this entry follows IsRidBlackBarsEnable, the same flag the single-clip
            // removal command uses.
            TimelineCommands.RidBlackBarsMasterCommand.RegisterOnlyCommand(GetHashCode(), new DelegateCommand<object>(
                delegate(object param)
                {

                },
                delegate(object param)
                {
                    return IsRidBlackBarsEnable;
                }));

            TimelineCommands.RidBlackBarsCommand.RegisterOnlyCommand(GetHashCode(), new DelegateCommand<object>(
                delegate(object param)
                {
                    // As in the undo handler, only a VisualItem parameter triggers the removal,
                    // the guide update and the analytics.
                    if (param is VisualItem)
                    {
                        RidBlackBars(param as VisualItem);
                        //Guide
                        int guidecomponent_number = 0;
                        string guide_contex = "";
                        // Here all three branches pass the same second argument. Only the fifth
                        // argument differs, following the same portrait, manual, other order as
                        // the undo handler.
                        if (TimelineSettingHelper.IsPortraitVideoProject)
                        {
                            EllemexGuideHelper.Instance.Select(2, 18, guidecomponent_number, guidecomponent_number, 1, guidecomponent_number, guide_contex, guide_contex);
                        }
                        else
                        {
                            if (EditingViewSolution.CurrentMovieMode == MovieMode.Manual)
                                EllemexGuideHelper.Instance.Select(2, 18, guidecomponent_number, guidecomponent_number, 2, guidecomponent_number, guide_contex, guide_contex);
                            else
                                EllemexGuideHelper.Instance.Select(2, 18, guidecomponent_number, guidecomponent_number, 3, guidecomponent_number, guide_contex, guide_contex);
                        }

                        GAnalyticsHelper.Instance.TrackEvent("Level 2", "Apply RBB to one clip", "Editing", "Editing screen");

                        GAnalyticsHelper.Instance.TrackEvent("Level 1", "Editing", "General", "Editing screen");
                    }
                },
                delegate(object param)
                {
                    return IsRidBlackBarsEnable;
                }));

            // This command ignores its parameter and acts on all clips. Unlike the single-clip
            // command, it is registered without an enablement delegate.
            TimelineCommands.RidBlackBarsForAllClipsCommand.RegisterOnlyCommand(GetHashCode(), new DelegateCommand<object>(
                delegate(object param)
                {
                    RidBlackBarsForAllClips();
                    //Guide
                    int guidecomponent_number = 0;
                    string guide_contex = "";
                    // The guide branching is the same as in the single-clip removal handler.
                    if (TimelineSettingHelper.IsPortraitVideoProject)
                    {
                        EllemexGuideHelper.Instance.Select(2, 18, guidecomponent_number, guidecomponent_number, 1, guidecomponent_number, guide_contex, guide_contex);
                    }
                    else
                    {
                        if (EditingViewSolution.CurrentMovieMode == MovieMode.Manual)
                            EllemexGuideHelper.Instance.Select(2, 18, guidecomponent_number, guidecomponent_number, 2, guidecomponent_number, guide_contex, guide_contex);
                        else
                            EllemexGuideHelper.Instance.Select(2, 18, guidecomponent_number, guidecomponent_number, 3, guidecomponent_number, guide_contex, guide_contex);
                    }

                    GAnalyticsHelper.Instance.TrackEvent("Level 2", "Apply RBB to all clips", "Editing", "Editing screen");

                    GAnalyticsHelper.Instance.TrackEvent("Level 1", "Editing", "General", "Editing screen");
                }
                ));

            TimelineCommands.RidBlackBarsForApplyNewClipsCommand.RegisterOnlyCommand(GetHashCode(), new DelegateCommand<object>(
                delegate(object param)
                {
                    // Flips EditingSolution.Configuration.Editing.IsAutoRemoveBlackBar. Nothing on
                    // the timeline is changed by this handler itself.
                    EditingSolution.Configuration.Editing.IsAutoRemoveBlackBar = !EditingSolution.Configuration.Editing.IsAutoRemoveBlackBar;
                    // The flag is read back after the flip, so the event names the state now in
                    // force. For example, a flip from false to true logs the enable event.
                    if (EditingSolution.Configuration.Editing.IsAutoRemoveBlackBar)
                    {
                        GAnalyticsHelper.Instance.TrackEvent("Level 2", "Enable apply RBB to newly added clips", "Editing", "Editing screen");

                        GAnalyticsHelper.Instance.TrackEvent("Level 1", "Editing", "General", "Editing screen");
                    }
                    else
                    {
                        GAnalyticsHelper.Instance.TrackEvent("Level 2", "Disable apply RBB to newly added clips", "Editing", "Editing screen");

                        GAnalyticsHelper.Instance.TrackEvent("Level 1", "Editing", "General", "Editing screen");
                    }

                }
                ));

            // Trim, motion tracker and photo snap follow one pattern: they act only when the
            // parameter is a VisualItem, and each is gated on its own flag.
            TimelineCommands.PreTrimCommand.RegisterOnlyCommand(GetHashCode(), new DelegateCommand<object>(
                delegate(object param)
                {
                    if (param is VisualItem)
                    {
                        TrimItem(param as VisualItem);
                    }
                },
                delegate(object param)
                {
                    return IsTrimEnable;
                }));

            TimelineCommands.MotionTrackerCommand.RegisterOnlyCommand(GetHashCode(), new DelegateCommand<object>(
                delegate(object param)
                {
                    if (param is VisualItem)
                    {
                        TrakcerItem(param as VisualItem);
                    }
                },
                delegate(object param)
                {
                    return IsMotionTrackerEnable;
                }));

            TimelineCommands.PhotoSnapCommand.RegisterOnlyCommand(GetHashCode(), new DelegateCommand<object>(
                delegate(object param)
                {
                    if (param is VisualItem)
                    {
                        PhotoSnapItems(null);
                    }
                },
                delegate(object param)
                {
                    return IsPhotoSnapEnable;
                }));

            TimelineCommands.UnGroupCommand.RegisterOnlyCommand(GetHashCode(), new DelegateCommand<object>(
                delegate(object param)
                {
                    // The as-cast turns any non-VisualItem parameter into null rather than
                    // filtering it out, so UnGroup is always called.
                    UnGroup(param as VisualItem);
                    // After ungrouping, the command re-raises its own enablement change. Bound
                    // controls then query IsUnGroupEnable again against the new grouping.
                    TimelineCommands.UnGroupCommand.RaiseCanExecuteChanged();
                }, delegate(object param)
                {
                    return IsUnGroupEnable();
                }));

            TimelineCommands.CopyItemsCommand.RegisterOnlyCommand(GetHashCode(), new DelegateCommand<object>(
                 delegate(object param)
                 {
                     // Copy ignores its parameter and is gated on IsCopyItemsEnable.
                     CopyItems();
                     // Copying changes what paste has to work with. Paste is told to re-query
                     // IsPasteItemsEnable, so a paste control bound to it updates its enabled
                     // state right away.
                     TimelineCommands.PasteItemsCommand.RaiseCanExecuteChanged();
                 },
                 delegate(object param)
                 {
                     return IsCopyItemsEnable;
                 }));

            TimelineCommands.CutItemsCommand.RegisterOnlyCommand(GetHashCode(), new DelegateCommand<object>(
                 delegate(object param)
                 {
                     // A TrackOperateMode parameter chooses the mode. Any other parameter,
                     // including null, falls back to TrackOperateMode.Auto. Paste and delete use
                     // the same rule.
                     if (param is TrackOperateMode)
                     {
                         CutItems((TrackOperateMode)param);
                     }
                     else
                     {
                         CutItems(TrackOperateMode.Auto);
                     }
                     // Paste enablement is refreshed only after the cut has completed, so the
                     // re-query sees the new contents.
                     TimelineCommands.PasteItemsCommand.RaiseCanExecuteChanged();
                 },
                 delegate(object param)
                 {
                     return IsCutItemsEnable;
                 }));

            TimelineCommands.PasteItemsCommand.RegisterOnlyCommand(GetHashCode(), new DelegateCommand<object>(
                 delegate(object param)
                 {
                     if (param is TrackOperateMode)
                     {
                         // A boxed TrackOperateMode is unboxed directly. The is-check above
                         // ensures the cast cannot fail.
                         PasteItems((TrackOperateMode)param);
                     }
                     else
                     {
                         PasteItems(TrackOperateMode.Auto);
                     }
                 },
                 delegate(object param)
                 {
                     return IsPasteItemsEnable;
                 }));

            TimelineCommands.DeleteItemsCommand.RegisterOnlyCommand(GetHashCode(), new DelegateCommand<object>(
                delegate(object param)
                {
                    if (param is TrackOperateMode)
                    {
                        // Delete follows the cut and paste parameter rule and is gated on
                        // IsCanDeleteItems.
                        DeleteItems((TrackOperateMode)param);
                    }
                    else
                    {
                        DeleteItems(TrackOperateMode.Auto);
                    }
                },
                delegate(object param)
                {
                    return IsCanDeleteItems;
                }));

            TimelineCommands.SelectAllCommand.RegisterOnlyCommand(GetHashCode(), new DelegateCommand<object>(
                delegate(object param)
                {
                    SelectAllItems();
                },
                delegate(object param)
                {
                    // Select-all is enabled only while at least one item is unselected. On an
                    // empty timeline Any returns false, so the command is disabled.
                    return GetAllItems().Any(item => !item.IsSelected);
                }));
            TimelineCommands.SelectNothingCommand.RegisterOnlyCommand(GetHashCode(), new DelegateCommand<object>(
                 delegate(object param)
                 {
                     ClearAllSelectors();
                 },
                 delegate(object param)
                 {
                     // Select-nothing is the mirror case: it is enabled only while at least one
                     // item is selected, and it is also disabled on an empty timeline.
                     return GetAllItems().Any(item => item.IsSelected);
                 }));

            TimelineCommands.SetMarkInCommand.RegisterOnlyCommand(GetHashCode(), new DelegateCommand<object>(
                 delegate(object param)
                 {
                     // Both mark commands ignore the parameter and are always enabled.
                     SetCurrentTimeAsMarkIn();
                 },
                 delegate(object param)
                 {
                     return true;
                 }));

            TimelineCommands.SetMarkOutCommand.RegisterOnlyCommand(GetHashCode(), new DelegateCommand<object>(
                 delegate(object param)
                 {
                     SetCurrentTimeAsMarkOut();
                 },
                 delegate(object param)
                 {
                     return true;
                 }));

            TimelineCommands.SelectCutterCommand.RegisterOnlyCommand(GetHashCode(), new DelegateCommand<object>(
                 delegate(object param)
                 {
                     UpdateToolGroupStatus(ToolButtonValue.Cutter);
                 },
                 delegate(object param)
                 {
                     // Each tool command is disabled while its own tool is already the selected
                     // one, so choosing the active tool again is never offered.
                     return (_toolGroup.SelectedTool != ToolButtonValue.Cutter);
                 }
                     ));

            TimelineCommands.SelectSlipCommand.RegisterOnlyCommand(GetHashCode(), new DelegateCommand<object>(
              delegate(object param)
              {
                  UpdateToolGroupStatus(ToolButtonValue.Slip);
              },
              delegate(object param)
              {
                  return (_toolGroup.SelectedTool != ToolButtonValue.Slip);
              }
                  ));

            TimelineCommands.SelectRollCommand.RegisterOnlyCommand(GetHashCode(), new DelegateCommand<object>(
              delegate(object param)
              {
                  UpdateToolGroupStatus(ToolButtonValue.Roll);
              },
              delegate(object param)
              {
                  return (_toolGroup.SelectedTool != ToolButtonValue.Roll);
              }
                  ));

            TimelineCommands.SelectStandardToolCommand.RegisterOnlyCommand(GetHashCode(), new DelegateCommand<object>(
              delegate(object param)
              {
                  // The standard-tool command selects ToolButtonValue.Texture, so its enablement
                  // also compares against Texture.
                  UpdateToolGroupStatus(ToolButtonValue.Texture);
              },
              delegate(object param)
              {
                  return (_toolGroup.SelectedTool != ToolButtonValue.Texture);
              }
                  ));

            TimelineCommands.SelectRectangularMarqueeCommand.RegisterOnlyCommand(GetHashCode(), new DelegateCommand<object>(
              delegate(object param)
              {
                  UpdateToolGroupStatus(ToolButtonValue.SelectRectangular);
              },
              delegate(object param)
              {
                  return (_toolGroup.SelectedTool != ToolButtonValue.SelectRectangular);
              }
                  ));

            TimelineCommands.SelectMagnetCommand.RegisterOnlyCommand(GetHashCode(), new DelegateCommand<object>(
              delegate(object param)
              {
                  // A bool parameter sets the magnet state explicitly, for example from a toggle's
                  // checked value. Any other parameter, including null, inverts the current state.
                  if (param is bool)
                  {
                      IsMagnetSelected = (bool)param;
                  }
                  else
                  {
                      IsMagnetSelected = !IsMagnetSelected;
                  }
                  // fix the issue of memory leakage
                  GC.Collect();
                  // This is a full collection, then a wait for pending finalizers, then a second
                  // collection. Objects released by finalizers that ran during the wait are
                  // reclaimed only by the second pass.
                  GC.WaitForPendingFinalizers();
                  GC.Collect();

              },
              delegate(object param)
              {
                  return true;
              }));

            TimelineCommands.SwitchTimelineViewCommand.RegisterOnlyCommand(GetHashCode(), new DelegateCommand<object>(
                delegate(object param)
                {
                    SwitchTimelineView();
                },
                delegate(object param)
                {
                    // Switching views is offered only once _isLoaded is true.
                    return _isLoaded;
                }));

            TimelineCommands.ZoomInCommand.RegisterOnlyCommand(GetHashCode(), new DelegateCommand<object>(
              delegate(object param)
              {
                  IncreaseZoom();
              },
              delegate(object param)
              {
                  // Zoom in and zoom out ignore the parameter and are gated on IsCanZoomIn and
                  // IsCanZoomOut respectively.
                  return IsCanZoomIn;
              }));

            TimelineCommands.ZoomOutCommand.RegisterOnlyCommand(GetHashCode(), new DelegateCommand<object>(
              delegate(object param)
              {
                  DecreaseZoom();
              },
              delegate(object param)
              {
                  return IsCanZoomOut;
              }));

            TimelineCommands.SetZoomCommand.RegisterOnlyCommand(GetHashCode(), new DelegateCommand<object>(
                  delegate(object param)
                  {
                      // SetZoom receives the raw parameter with no conversion or type check here.
                      SetZoom(param);
                  },
                  delegate(object param)
                  {
                      return true;
                  }));

            TimelineCommands.FullScaleCommand.RegisterOnlyCommand(GetHashCode(), new DelegateCommand<object>(
                  delegate(object param)
                  {
                     // Full scale calls the static TimelineEventHelper.ZoomToView. The vertical
                     // scroll commands below use the instance field _tlEventHelper instead.
                     TimelineEventHelper.ZoomToView();
                  },
                  delegate(object param)
                  {
                      return true;
                  }));
            TimelineCommands.ChangeTrackHeightCommand.RegisterOnlyCommand(GetHashCode(), new DelegateCommand<object>(
                  delegate(object param)
                  {
                      // A null parameter does nothing.
                      if (param != null)
                      {
                          string menuItemName = param.ToString();
                          // The parameter's ToString() must be a TrackHeight member name with
                          // matching case. Enum.Parse also accepts a numeric string. An unmatched
                          // string throws ArgumentException out of the handler.
                          TrackHeight = (TrackHeight)Enum.Parse(typeof(TrackHeight), menuItemName);
                          // The parsed value is stored in the TrackHeight property first and then
                          // passed on, so the property always matches the height that was applied.
                          ChangeTrackHeight(TrackHeight);
                      }
                  },
                  delegate(object param)
                  {
                      return true;
                  }));

            TimelineCommands.AddTrackCommand.RegisterOnlyCommand(GetHashCode(), new DelegateCommand<object>(
                 delegate(object param)
                 {
                     // A parameter that is not an AddTrackType adds nothing.
                     if (param is AddTrackType)
                     {

                         // The license limit is checked before any undo step opens. A value of
                         // zero or less returns with no track added and nothing recorded in the
                         // undo history.
                         if (LicenseHelper.GetLimitationValue(LicenseLimitationId.TimelineTrackShowNumber, false, true) <= 0)
                         {
                             return;
                         }

                         // The three checks are separate ifs, but the parameter equals only one
                         // enum value, so at most one branch adds a track. In AddTrack the first
                         // flag is video and the second is audio, as the three branches show.
                         if ((AddTrackType)param == AddTrackType.VideoAudio)
                         {
                             // Start and Commit bracket the model change so it becomes one undo
                             // entry with this description. EditingViewSolution.OnTimelineChanged
                             // is handed to the undo history alongside it.
                             UndoHistory.Start("Add video and audio track", EditingViewSolution.OnTimelineChanged);
                             _model.AddTrack(true, true);
                             UndoHistory.Commit();
                         }

                         if ((AddTrackType)param == AddTrackType.Video)
                         {
                             UndoHistory.Start("Add video track", EditingViewSolution.OnTimelineChanged);
                             _model.AddTrack(true, false);
                             UndoHistory.Commit();
                         }

                         if ((AddTrackType)param == AddTrackType.Audio)
                         {
                             UndoHistory.Start("Add audio track", EditingViewSolution.OnTimelineChanged);
                             _model.AddTrack(false, true);
                             UndoHistory.Commit();
                         }
                     }
                 },
                 delegate(object param)
                 {
                     return true;
                 }));

            TimelineCommands.AddMarkerCommand.RegisterOnlyCommand(GetHashCode(), new DelegateCommand<object>(
                 delegate(object param)
                 {
                     // All the chapter-marker commands ignore their parameter. Each is gated on
                     // the Can method with the matching name.
                     AddChapterMarker();
                 },
                 delegate(object param)
                 {
                     return CanAddChapterMarker();
                 }));

            TimelineCommands.RemoveMarkerCommand.RegisterOnlyCommand(GetHashCode(), new DelegateCommand<object>(
                 delegate(object param)
                 {
                     RemoveChapterMarker();
                 },
                 delegate(object param)
                 {
                     return CanRemoveChapterMarker();
                 }));

            TimelineCommands.RemoveCurrentTimeMarkerCommand.RegisterOnlyCommand(GetHashCode(), new DelegateCommand<object>(
                 delegate(object param)
                 {
                     RemoveCurrentTimeMarker();
                 },
                 delegate(object param)
                 {
                     return CanRemoveCurrentTimeChapterMarker();
                 }));

            TimelineCommands.ClearAllMarkersCommand.RegisterOnlyCommand(GetHashCode(), new DelegateCommand<object>(
                 delegate(object param)
                 {
                     ClearAllMarkers();
                 },
                 delegate(object param)
                 {
                     return CanClearAllChapterMarker();
                 }));

            TimelineCommands.GoToNextMarkerCommand.RegisterOnlyCommand(GetHashCode(), new DelegateCommand<object>(
                 delegate(object param)
                 {
                     GoToNextChapterMarker();
                 },
                 delegate(object param)
                 {
                     return CanGoToNextChapterMarker();
                 }));

            TimelineCommands.GoToPrevMarkerCommand.RegisterOnlyCommand(GetHashCode(), new DelegateCommand<object>(
                 delegate(object param)
                 {
                     GoToPrevChapterMarker();
                 },
                 delegate(object param)
                 {
                     return CanGoToPrevChapterMarker();
                 }));

            TimelineCommands.RenameMarkerCommand.RegisterOnlyCommand(GetHashCode(), new DelegateCommand<object>(
                 delegate(object param)
                 {
                     RenameChapterMarker();
                 },
                 delegate(object param)
                 {
                     return CanRenameChapterMarker();
                 }));

            //Work Space

            TimelineCommands.EnableWorkSpaceCommand.RegisterOnlyCommand(GetHashCode(), new DelegateCommand<object>(
                 delegate(object param)
                 {
                    // The workspace command ignores its parameter and is always enabled.
                    SetWorkSpace();
                 },
                 delegate(object param)
                 {
                     return true;
                 }));

            TimelineCommands.AddOrRemoveMarkerCommand.RegisterOnlyCommand(GetHashCode(), new DelegateCommand<object>(
                 delegate(object param)
                 {
                     // A bool parameter picks the action: true adds a chapter marker, false
                     // removes the marker at the current time. Any non-bool parameter does
                     // nothing.
                     if ((param is bool))
                     {
                         if ((bool)param)
                         {
                             AddChapterMarker();
                         }

                         if (!((bool)param))
                         {
                             RemoveCurrentTimeMarker();
                         }
                     }
                 },
                 delegate(object param)
                 {
                     // Enablement is the OR of the add and remove checks and does not look at the
                     // parameter.
                     return CanAddChapterMarker() || CanRemoveCurrentTimeChapterMarker();
                 }));

            TimelineCommands.TrackDownCommand.RegisterOnlyCommand(GetHashCode(), new DelegateCommand<object>(
                 delegate(object param)
                 {
                     // Vertical scrolling and moving the selected items left or right are always
                     // enabled and ignore the parameter.
                     _tlEventHelper.ScrollTimelineVerticalDown();
                 },
                 delegate(object param)
                 {
                     return true;
                 }));

            TimelineCommands.TrackUpCommand.RegisterOnlyCommand(GetHashCode(), new DelegateCommand<object>(
                 delegate(object param)
                 {
                     _tlEventHelper.ScrollTimelineVerticalUp();
                 },
                 delegate(object param)
                 {
                     return true;
                 }));

            TimelineCommands.MoveLeftCommand.RegisterOnlyCommand(GetHashCode(), new DelegateCommand<object>(
                 delegate(object param)
                 {
                     MoveSelectItemsLeft();
                 },
                 delegate(object param)
                 {
                     return true;
                 }));

            TimelineCommands.MoveRightCommand.RegisterOnlyCommand(GetHashCode(), new DelegateCommand<object>(
                 delegate(object param)
                 {
                     MoveSelectItemsRight();
                 },
                 delegate(object param)
                 {
                     return true;
                 }));

            TimelineCommands.SelectLeftSideCommand.RegisterOnlyCommand(GetHashCode(), new DelegateCommand<object>(
                 delegate(object param)
                 {
                     // When GetOnlySelectedItem returns null, the side-selection commands do
                     // nothing.
                     VisualItemViewModel item = GetOnlySelectedItem();
                     if (item != null)
                     {
                         foreach (VisualItemViewModel m in item.ParentTrack.Children)
                         {
                             // Adds every clip on the same track that starts strictly earlier. The
                             // item itself and clips starting at the same time are not added. For
                             // example, with the item at 100, clips at 0 and 60 are added and
                             // another clip at 100 is not.
                             if (m.StartTime < item.StartTime)
                             {
                                 AddSelector(m);
                             }
                         }
                     }
                 },
                 delegate(object param)
                 {
                     return true;
                 }));

            TimelineCommands.SelectRightSideCommand.RegisterOnlyCommand(GetHashCode(), new DelegateCommand<object>(
                 delegate(object param)
                 {
                     VisualItemViewModel item = GetOnlySelectedItem();
                     if (item != null)
                     {
                         foreach (VisualItemViewModel m in item.ParentTrack.Children)
                         {
                             // This is the mirror of the left-side rule: only clips on the same
                             // track starting strictly later than the item are added.
                             if (m.StartTime > item.StartTime)
                             {
                                 AddSelector(m);
                             }
                         }
                     }
                 },
                 delegate(object param)
                 {
                     return true;
                 }));

            TimelineCommands.SelectUpSideCommand.RegisterOnlyCommand(GetHashCode(), new DelegateCommand<object>(
                 delegate(object param)
                 {
                     VisualItemViewModel item = GetOnlySelectedItem();
                     if (item != null)
                     {
                         TrackViewModel track = item.ParentTrack;
                         // Tracks are scanned in the order GetAllTracks returns them, and clips
                         // are collected from tracks that come before the selected item's track.
                         List<TrackViewModel> allTracks = GetAllTracks();

                         bool foundTrack = false;
                         for (int i = 0; i < allTracks.Count; i++)
                         {
                             if (allTracks[i] == track)
                             {
                                 // The flag flips on reaching the selected track, and the collect
                                 // test runs after it. As a result, the selected track and every
                                 // track after it are excluded.
                                 foundTrack = true;
                             }

                             // Locked tracks are skipped entirely.
                             if (!allTracks[i].IsLocked && !foundTrack)
                             {
                                 foreach (VisualItemViewModel downItem in allTracks[i].Children)
                                 {
                                     // A clip is added if it spans the selected item's start or
                                     // spans its end, with inclusive endpoints. For example, an
                                     // item at 100 lasting 50 covers 100 to 150. A clip from 80 to
                                     // 120 contains 100 and is added. A clip from 140 to 200
                                     // contains 150 and is added. A clip from 150 to 160 touches
                                     // the end and is also added.
                                     if ((downItem.StartTime <= item.StartTime && (downItem.StartTime + downItem.Duration) >= item.StartTime) || (downItem.StartTime <= (item.StartTime + item.Duration) && (downItem.StartTime + downItem.Duration) >= (item.StartTime + item.Duration)))
                                     {
                                         AddSelector(downItem);
                                     }
                                 }
                             }
                         }
                     }
                 },
                 delegate(object param)
                 {
                     return true;
                 }));

            TimelineCommands.SelectDownSideCommand.RegisterOnlyCommand(GetHashCode(), new DelegateCommand<object>(
                 delegate(object param)
                 {
                     VisualItemViewModel item = GetOnlySelectedItem();
                     if (item != null)
                     {
                         TrackViewModel track = item.ParentTrack;
                         List<TrackViewModel> allTracks = GetAllTracks();

                         bool foundTrack = false;
                         for (int i = 0; i < allTracks.Count; i++)
                         {
                             if (allTracks[i] == track)
                             {
                                 // Here the flag is set before the lock test, so the selected
                                 // track and every unlocked track after it are scanned. The item
                                 // overlaps itself and is passed to AddSelector again, along with
                                 // any same-track clips that overlap its edges.
                                 foundTrack = true;
                             }
                             if (!allTracks[i].IsLocked)
                             {
                                 if (foundTrack)
                                 {
                                     foreach (VisualItemViewModel upItem in allTracks[i].Children)
                                     {
                                         // This uses the same inclusive overlap rule as the
                                         // up-side command, with the end computed as StartTime
                                         // plus Duration.
                                         if ((upItem.StartTime <= item.StartTime && (upItem.StartTime + upItem.Duration) >= item.StartTime) || (upItem.StartTime <= (item.StartTime + item.Duration) && (upItem.StartTime + upItem.Duration) >= (item.StartTime + item.Duration)))
                                         {
                                             AddSelector(upItem);
                                         }
                                     }
                                 }
                             }
                         }
                     }
                 },
                 delegate(object param)
                 {
                     return true;
                 }));

            TimelineCommands.SetTransitionForAllClipsCommand.RegisterOnlyCommand(GetHashCode(), new DelegateCommand<object>(
                 delegate(object param)
                 {
                     // Transition, fade, effect and waveform commands ignore the parameter. Each
                     // is gated on the predicate with the matching name.
                     SetTransitionForAll();
                 },
                 delegate(object param)
                 {
                     return IsCanSetTransitionForAll();
                 }));

            TimelineCommands.FadeInCommand.RegisterOnlyCommand(GetHashCode(), new DelegateCommand<object>(
                 delegate(object param)
                 {
                     DoSelectedAudioFadeIn();
                 },
                 delegate(object param)
                 {
                     return IsCanDoSelectedAudioFadeIn();
                 }));

            TimelineCommands.FadeOutCommand.RegisterOnlyCommand(GetHashCode(), new DelegateCommand<object>(
                 delegate(object param)
                 {
                     DoSelectedAudioFadeOut();
                 },
                 delegate(object param)
                 {
                     return IsCanDoSelectedAudioFadeOut();
                 }));

            TimelineCommands.DelecteAllEffectsCommand.RegisterOnlyCommand(GetHashCode(), new DelegateCommand<object>(
                 delegate(object param)
                 {
                     DeleteAllEffects();
                 },
                 delegate(object param)
                 {
                     return IsCanDeleteAllEffects();
                 }));

            TimelineCommands.ShowWaveFormCommand.RegisterOnlyCommand(GetHashCode(), new DelegateCommand<object>(
                 delegate(object param)
                 {
                     ShowAudioWaveForm();
                 },
                 delegate(object param)
                 {
                     return CanSetAudioWaveForm();
                 }));

            TimelineCommands.FitSlideshowToMusicCommand.RegisterOnlyCommand(GetHashCode(), new DelegateCommand<object>(
                delegate(object param)
                {
                    //Google Analytics
                    GAnalyticsHelper.Instance.TrackEvent("Level 3", "Use music fit tools", "General", "Editing screen");
                    // Both analytics events are sent before the license check, so an attempt
                    // blocked by the license is still logged.
                    GAnalyticsHelper.Instance.TrackEvent("Level 4", "Fit Slide Show to Music", "Use music fit tools",
                                                         "Editing screen");
                    //license
                    if (Common.LicenseHelper.GetLimitationValue(LicenseLimitationId.TimelineTrackShowNumber, false, true) <= 0)
                    {
                        // A limit value of zero or less returns before FitSlideshowToMusic runs.
                        // It reads the same TimelineTrackShowNumber limit used for adding tracks.
                        return;
                    }
                    FitSlideshowToMusic();
                },
                delegate(object param)
                {
                    return IsCanFitSlideshowToMusic();
                }));
            TimelineCommands.FitMusicToSlideshowCommand.RegisterOnlyCommand(GetHashCode(), new DelegateCommand<object>(
                delegate(object param)
                {
                    //Google Analytics
                    GAnalyticsHelper.Instance.TrackEvent("Level 3", "Use music fit tools", "General", "Editing screen");
                    // The order is the same as in the slideshow fit: analytics first, then the
                    // license limit, then the fit.
                    GAnalyticsHelper.Instance.TrackEvent("Level 4", "Fit Music to Project", "Use music fit tools",
                                                         "Editing screen");
                    //license
                    if (Common.LicenseHelper.GetLimitationValue(LicenseLimitationId.TimelineTrackShowNumber, false, true) <= 0)
                    {
                        return;
                    }
                    FitMusicToProject();
                },
                delegate(object param)
                {
                    return IsCanFitMusicToProject();
                }));

            TimelineCommands.RemoveAllBeatRhythmMarkersCommand.RegisterOnlyCommand(GetHashCode(), new DelegateCommand<object>(
                delegate(object param)
                {
                    // The rhythm-marker commands ignore their parameter. Each is gated on the Can
                    // method with the matching name.
                    RemoveAllBeatRhythmMarkers();
                },
                delegate(object param)
                {
                    return CanRemoveAllBeatRhythmMarkers();
                }));
            TimelineCommands.ReadjustToRhythmCommand.RegisterOnlyCommand(GetHashCode(), new DelegateCommand<object>(
                delegate(object param)
                {
                    ReadjustToRhythm();
                },
                delegate(object param)
                {
                    return CanReadjustToRhythm();
                }));
            TimelineCommands.AddNewRhythmMarkerCommand.RegisterOnlyCommand(GetHashCode(), new DelegateCommand<object>(
                delegate(object param)
                {
                    AddNewRhythmMarker();
                },
                delegate(object param)
                {
                    return CanAddNewRhythmMarker();
                }));
            // The clips' "Set duration" menu item.
            GeneralCommands.OpenTimeStretchCommand.RegisterOnlyCommand(GetHashCode(), new DelegateCommand<object>(
                delegate(object param)
                {
                    // This handler is registered on GeneralCommands rather than TimelineCommands.
                    // The shared command is bound to this instance's TrySetDuration, gated on
                    // CanSetDuration.
                    TrySetDuration();
                },
                delegate(object param)
                {
                    return CanSetDuration();
                }));
            #endregion
        }
        


    }
}
