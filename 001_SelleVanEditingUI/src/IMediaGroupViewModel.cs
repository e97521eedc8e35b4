/*
 * Contract for a view model over one media type's assets, exposing its Type and Count. It holds
 * the list and thumbnail view containers, the current filter, sort and group modes with their
 * directions, and a selected column name with a nullable sort direction. Selection is a collection
 * plus a settable latest item, with add, remove, shift-select and clear methods. Grouping is
 * updated for a filter or group mode, or silently with an optional force flag that defaults to
 * false. Separate calls signal import start and completion, and labels are set and read as
 * brushes.
 */
using SelleVan.AssetsManager;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;
using SelleVan.Common;

namespace SelleVan.EditingUI
{
    public interface IMediaGroupViewModel
    {
        FrameworkElement ListViewContainer { get; set; }

        FrameworkElement ThumbnailViewContainer { get; set; }

        FilterMode CurrentFilterMode { get; set; }

        SortMode CurrentSortMode { get; set; }

        GroupMode CurrentGroupMode { get; set; }

        MediaSortDirection CurrentSortbyDirection { get; set; }

        MediaSortDirection CurrentGroupbyDirection { get; set; }

        string SelectedColumnName { get; set; }

        Nullable<System.ComponentModel.ListSortDirection> SelectedColumnSortDirection { get; set; }

        MediaTypes Type { get; }

        int Count { get; }

        AssetPreviewViewModel AssetPreviewViewModel { get; }

        MediaDataViewModel MediaDataViewModel { get; }

        ObservableCollection<AssetViewModel> SelectedItems { get; }

        AssetViewModel LatestSelectedItem { get; set; }

        void UpdateGroupAccordingFilterProperty(FilterMode filterMode);

        void UpdateGroupAccordingGroupProperty(GroupMode groupingMode);

        void UpdateGroupSilently(bool bForceUpdate = false);

        void RemoveSelectedItem(AssetViewModel assetVM);

        void ClearSelectedItems();

        void AddSelectedItem(AssetViewModel assetVM);

        void RemoveSelectedAssets();

        void ShiftSelectItem(bool clearOthers, AssetViewModel assetVM);

        void ClearOtherSelectedItems(AssetViewModel assetVM);

        void OnImportedStarted();

        void OnImportedCompleted();

        void SetLabels(System.Windows.Media.Brush brush);
        System.Windows.Media.Brush GetSelectedLabel();
    }
}
