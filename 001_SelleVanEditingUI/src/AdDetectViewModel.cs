/*
 * Turns advertisement-detection results into a list of AdItemViewModel rows, each spanning MarkIn
 * to MarkOut and flagged as commercial or program. DetectResults keeps the raw results and builds
 * the rows through CombineVideoClips, which merges touching neighbours with the same flag when
 * combining is on. IsCombine switches between the merged and unmerged views at run time and saves
 * the choice in the editing configuration. Each row is created with this view model as its parent,
 * so every IsAd change on a row calls UpdateDetectedNum to refresh the ad count text.
 */
using System;
using System.Linq;
using System.Collections.ObjectModel;
using SelleVan.Assets.Interface;
using SelleVan.Common;
using SelleVan.Editing;
using SelleVan.NVResources;
using System.Collections.Generic;

namespace SelleVan.EditingUI
{
    public class AdDetectViewModel : DetectViewModel
    {
        /// <summary>
        /// Whether rows are merged; it is read from the saved configuration at construction and
        /// written back whenever IsCombine is set and not declined.
        /// </summary>
        private bool _isCombine;

        /// <summary>
        /// The starting combine mode comes from the editing configuration, so results assigned
        /// later are grouped the same way as last saved.
        /// </summary>
        public AdDetectViewModel(AssetId assetId, string fileName, int thumbnailWidth, int thumbnailHeight, long leftOffset, long duration)
            : base(assetId, fileName, thumbnailWidth, thumbnailHeight, leftOffset, duration)
        {
            _isCombine = EditingSolution.Configuration.Editing.IsAdDetectionCombine;
        }
        /// <summary>
        /// Both detector flags are fixed, so this model only ever reports advertisement detection.
        /// </summary>
        public override bool IsMusicDetect
        {
            get
            {
                return false;
            }
        }
        public override bool IsAdDetect
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Setting this rebuilds the existing rows in the new mode; with no rows it only records
        /// and saves the flag.
        /// </summary>
        public override bool IsCombine
        {
            get
            {
                return _isCombine;
            }
            set
            {
                //for combine
                if (_AdItems.Count > 0)
                {
                    // Turning combining off needs confirmation, because the rows are rebuilt from
                    // the stored raw results instead of from the current rows.
                    if (!value)
                    {
                        // If the user declines, the flag is forced back to true and the change
                        // event is raised so a bound toggle snaps back; the configuration is not
                        // saved on this path.
                        if (!ContinueQueryHelper.GetQueryResult(QueryType.AdCombineWarning))
                        {
                            _isCombine = true;
                            OnPropertyChanged("IsCombine");
                            return;
                        }
                        // When _detectResults is null the list stays empty after this clear.
                        _AdItems.Clear();

                        if (_detectResults != null)
                        {
                            foreach (AdDetectionInfo item in _detectResults)
                            {
                                AdItemViewModel vm = new AdItemViewModel(_fileName, this);
                                vm.MarkIn = item.StartTime;
                                vm.MarkOut = item.StartTime + item.Duration;
                                vm.IsAd = item.IsAd;
                                vm.LoadThumbnail(_thumbnailWidth, _thumbnailHeight);
                                _AdItems.Add(vm);
                            }
                        }

                    }
                    else
                    {
                        // Combining starts from the current rows rather than the raw results, so
                        // flag edits made on the rows are kept and can merge with their
                        // neighbours.
                        Collection<AdDetectionInfo> changeAdList = new Collection<AdDetectionInfo>();
                        foreach (DetectItemViewModel vm in _AdItems)
                        {
                            changeAdList.Add(new AdDetectionInfo(vm.MarkIn,vm.MarkOut-vm.MarkIn,vm.IsAd));
                        }
                        var bc = CombineVideoClips(true, changeAdList);

                        _AdItems.Clear();

                        foreach (AdDetectionInfo item in bc)
                        {
                            AdItemViewModel vm = new AdItemViewModel(_fileName, this);
                            vm.MarkIn = item.StartTime;
                            vm.MarkOut = item.StartTime + item.Duration;
                            vm.IsAd = item.IsAd;
                            vm.LoadThumbnail(_thumbnailWidth, _thumbnailHeight);
                            _AdItems.Add(vm);
                        }
                    }
                }
                // Reached after a rebuild or when there are no rows; the new mode is persisted at
                // once through Save.
                _isCombine = value;
                OnPropertyChanged("IsCombine");

                EditingSolution.Configuration.Editing.IsAdDetectionCombine = _isCombine;
                EditingSolution.Configuration.Save();
            }
        }

        /// <summary>
        /// Assigning results replaces all rows; a null value is stored but leaves the existing rows
        /// as they are.
        /// </summary>
        public override Collection<AdDetectionInfo> DetectResults
        {
            get
            {
                return _detectResults;
            }
            set
            {
                _detectResults = value;
                if (_detectResults != null)
                {
                    _AdItems.Clear();
                    // CombineVideoClips works on copies, so merging here never alters the stored
                    // raw results that IsCombine later rebuilds from.
                    Collection<AdDetectionInfo> detectInfo = new Collection<AdDetectionInfo>(CombineVideoClips(_isCombine, _detectResults).ToList());
                    foreach (AdDetectionInfo item in detectInfo)
                    {
                        AdItemViewModel vm = new AdItemViewModel(_fileName, this);
                        vm.MarkIn = item.StartTime;
                        vm.MarkOut = item.StartTime + item.Duration;
                        vm.IsAd = item.IsAd;
                        vm.LoadThumbnail(_thumbnailWidth, _thumbnailHeight);
                        _AdItems.Add(vm);

                        // The first row is selected only when nothing is selected yet; an existing
                        // selection is kept even though the rows were replaced.
                        if (SelectedItem == null)
                        {
                            vm.IsSeleted = true;
                            SelectedItem = vm;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Counts rows flagged as ads and uses the plural resource above one, the singular one for
        /// zero or one; three ad rows among five give the plural text formatted with 3.
        /// </summary>
        public override void UpdateDetectedNum()
        {
            int ad_num = 0;
            foreach (DetectItemViewModel vm in _AdItems)
            {
                if (vm.IsAd == true)
                {
                    ad_num++;
                }
            }
            if (ad_num > 1)
            {
                DetectMarksNum = String.Format(Strings.GetString("idsDetectedAds"), ad_num);
            }
            else
            {
                DetectMarksNum = String.Format(Strings.GetString("idsDetectedAd"), ad_num);
            }
            // True whenever any row exists, whether it is an ad or a program.
            HasDetectItem = _AdItems.Count == 0 ? false : true;
        }

        //This function is used for combining the detect results. Two or more detected clips with the same properties will be combined
        private LinkedList<AdDetectionInfo> CombineVideoClips(bool bCombine, Collection<AdDetectionInfo> avsourceList)
        {
            // Each item is copied first because merging grows Duration in place; without the copy
            // the caller's collection would be changed.
            LinkedList<AdDetectionInfo> newVideoClipList = new LinkedList<AdDetectionInfo>(from ca in avsourceList select new AdDetectionInfo(ca.StartTime, ca.Duration, ca.IsAd));
            LinkedList<AdDetectionInfo> resultVideoClipList = new LinkedList<AdDetectionInfo>();
            // An empty input gives a null First, so the loop is skipped and an empty list is
            // returned.
            if (bCombine == true)
            {
                LinkedListNode<AdDetectionInfo> clipNode = newVideoClipList.First;
                while (clipNode != null)
                {
                    if (clipNode.Next == null)
                    {
                        resultVideoClipList.AddLast(clipNode.Value);
                        break;
                    }
                    LinkedListNode<AdDetectionInfo> nextNode = clipNode.Next;
                    // Neighbours stay separate when there is a gap or the flags differ. An ad at 0
                    // lasting 10 and an ad at 10 lasting 5 touch, since end 10 is not below start
                    // 10, so they become one ad at 0 lasting 15; a following ad starting at 17
                    // would then be kept apart.
                    if ((clipNode.Value.StartTime + clipNode.Value.Duration) < nextNode.Value.StartTime ||
                        clipNode.Value.IsAd != nextNode.Value.IsAd)// different properties
                    {
                        resultVideoClipList.AddLast(clipNode.Value);
                        clipNode = clipNode.Next;
                        continue;
                    }// different properties

                    // Only neighbours in list order are compared, so clips that touch but are not
                    // adjacent in the list are never merged.
                    clipNode.Value.Duration += nextNode.Value.Duration;
                    // clipNode is not moved, so the grown clip is compared again with the new next node
                    // and a run of three or more collapses into one.
                    newVideoClipList.Remove(nextNode);
                }
            }
            else
            {
                // Without combining, every item is copied again one for one, keeping order and
                // count.
                foreach (var addInfo in newVideoClipList)
                {
                    resultVideoClipList.AddLast(new AdDetectionInfo(addInfo.StartTime, addInfo.Duration, addInfo.IsAd));
                }
            }
            return resultVideoClipList;
        }
    }
}
