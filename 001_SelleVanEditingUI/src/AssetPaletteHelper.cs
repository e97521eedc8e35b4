/*
 * Supplies shared label brushes and small helpers for an asset palette. A fixed table maps each
 * LabelType to one of ten static gradient brushes or to the transparent brush, and the two
 * converters look that table up in either direction. The public Brush_* properties return the same
 * instances stored in the table, so a brush taken from them maps back to its label. The other
 * helpers format a duration as a clock string, ask the user to confirm a deletion, and remove
 * assets from a group while announcing all their IDs in one event.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using SelleVan.AssetsManager;
using SelleVan.Assets.Interface;
using SelleVan.Editing;

namespace SelleVan.EditingUI
{
    public static class AssetPaletteHelper
    {
        /// <summary>
        /// Every brush except brush_e runs between the same two gradient end points; brush_e uses
        /// its own pair.
        /// </summary>
        private static Brush brush_a = new LinearGradientBrush(new GradientStopCollection() { 
            new GradientStop((Color)ColorConverter.ConvertFromString("#FFB20000"), 0), 
            new GradientStop((Color)ColorConverter.ConvertFromString("#FFFF0000"), 1) }, 
            new Point(0.359394, 0.928538), new Point(0.359394, -0.294687));

        private static Brush brush_b = new LinearGradientBrush(new GradientStopCollection() { 
            new GradientStop((Color)ColorConverter.ConvertFromString("#FFB200B2"), 0), 
            new GradientStop((Color)ColorConverter.ConvertFromString("#FFFF00FF"), 1) }, 
            new Point(0.359394, 0.928538), new Point(0.359394, -0.294687));

        private static Brush brush_c = new LinearGradientBrush(new GradientStopCollection() { 
            new GradientStop((Color)ColorConverter.ConvertFromString("#FFFFB200"), 0), 
            new GradientStop((Color)ColorConverter.ConvertFromString("#FFFFE500"), 1) }, 
            new Point(0.359394, 0.928538), new Point(0.359394, -0.294687));

        private static Brush brush_d = new LinearGradientBrush(new GradientStopCollection() { 
            new GradientStop((Color)ColorConverter.ConvertFromString("#FF00CC00"), 0), 
            new GradientStop((Color)ColorConverter.ConvertFromString("#FF00FF00"), 1) }, 
            new Point(0.359394, 0.928538), new Point(0.359394, -0.294687));

        private static Brush brush_e = new LinearGradientBrush(new GradientStopCollection() { 
            new GradientStop((Color)ColorConverter.ConvertFromString("#FF0052CC"), 0), 
            new GradientStop((Color)ColorConverter.ConvertFromString("#FF0066FF"), 1) }, 
            new Point(0.468768, 0.0356754), new Point(0.468768, 0.991041));

        private static Brush brush_f = new LinearGradientBrush(new GradientStopCollection() { 
            new GradientStop((Color)ColorConverter.ConvertFromString("#FF666666"), 0), 
            new GradientStop((Color)ColorConverter.ConvertFromString("#FF999999"), 1) },
            new Point(0.359394, 0.928538), new Point(0.359394, -0.294687));

        /// <summary>
        /// brush_g through brush_j repeat one color at both stops, so although they are gradients
        /// they paint a single flat color.
        /// </summary>
        private static Brush brush_g = new LinearGradientBrush(new GradientStopCollection() {
            new GradientStop((Color)ColorConverter.ConvertFromString("#FFFFFFFF"), 0),
            new GradientStop((Color)ColorConverter.ConvertFromString("#FFFFFFFF"), 1) },
            new Point(0.359394, 0.928538), new Point(0.359394, -0.294687));

        private static Brush brush_h = new LinearGradientBrush(new GradientStopCollection() {
            new GradientStop((Color)ColorConverter.ConvertFromString("#FFEFF1C0"), 0),
            new GradientStop((Color)ColorConverter.ConvertFromString("#FFEFF1C0"), 1) },
            new Point(0.359394, 0.928538), new Point(0.359394, -0.294687));

        private static Brush brush_i = new LinearGradientBrush(new GradientStopCollection() {
            new GradientStop((Color)ColorConverter.ConvertFromString("#FFD0DFF6"), 0),
            new GradientStop((Color)ColorConverter.ConvertFromString("#FFD0DFF6"), 1) },
            new Point(0.359394, 0.928538), new Point(0.359394, -0.294687));

        private static Brush brush_j = new LinearGradientBrush(new GradientStopCollection() {
            new GradientStop((Color)ColorConverter.ConvertFromString("#FFECECEC"), 0),
            new GradientStop((Color)ColorConverter.ConvertFromString("#FFECECEC"), 1) },
            new Point(0.359394, 0.928538), new Point(0.359394, -0.294687));

        /// <summary>
        /// Brushes.Transparent is a shared frozen instance, used both for LabelType.None and as the
        /// fallback of ConvertLabelToBrush.
        /// </summary>
        private static Brush transparent = Brushes.Transparent;

        /// <summary>
        /// The input is scaled down to whole seconds by integer division, so any fraction of a
        /// second is dropped before the split into hours, minutes and seconds.
        /// </summary>
        public static string ConvertDurationToString(long duration)
        {
            //总秒数
            duration = duration / 10000000;
            // Hours are not wrapped at 24, and PadLeft only widens values to two digits, so 100
            // hours prints as "100".
            long hours = duration / 3600;
            long minutes = duration % 3600 / 60;
            long seconds = duration % 60;
            // For example, 37,230,000,000 becomes 3723 seconds, which is 1 hour, 2 minutes and 3
            // seconds, giving "01:02:03".
            string strTime = string.Format("{0}:{1}:{2}", hours.ToString().PadLeft(2, '0'), minutes.ToString().PadLeft(2, '0'), seconds.ToString().PadLeft(2, '0'));

            return strTime;
        }

        /// <summary>
        /// Returns the answer of the shared confirmation prompt for asset deletion; nothing is
        /// removed here.
        /// </summary>
        public static bool QueryAssetDelete()
        {
            return ContinueQueryHelper.GetQueryResult(QueryType.DeleteAsset);
        }

        public static void RemoveAssets(EditableGroup group, List<Asset> assetList)
        {
            // A null group, a null list or an empty list does nothing and publishes no event.
            if (group != null && assetList != null && assetList.Count > 0)
            {
                List<AssetId> removeIdList = new List<AssetId>();
                // The loop walks the list from the end, so removeIdList holds the assets in
                // reverse order, with each AV file's sub-clip IDs just before the file's own ID.
                for (int i = assetList.Count - 1; i >= 0; i--)
                {
                    if (assetList[i] is AVFile)
                    {
                        AVFile avfile = assetList[i] as AVFile;
                        if (avfile != null && avfile.ReadOnlySubClips.Count > 0)
                        {
                            // Sub-clip IDs are read from the file itself, so they are announced
                            // even though only the parent file is removed from the group here.
                            foreach (SubClip subClip in avfile.ReadOnlySubClips)
                            {
                                removeIdList.Add(subClip.AssetID);
                            }
                        }
                    }
                    removeIdList.Add(assetList[i].AssetID);
                    group.RemoveAsset(assetList[i], true);
                }

                // One event covers the whole batch. It is sent after every removal and is tagged
                // as a library deletion for the current library's ID.
                EditingSolution.GetEvent<AssetDeleteEvent>().Publish(new AssetDeleteEventArgs(AssetDeleteActions.Library, EditingViewSolution.Current.Library.ID, removeIdList));
            }
        }

        private static Dictionary<LabelType, Brush> _labelDic = new Dictionary<LabelType, Brush>()
        {
            {LabelType.None, transparent},
            {LabelType.Red, brush_a},
            {LabelType.Magenta, brush_b},
            {LabelType.Orange, brush_c},
            {LabelType.Green, brush_d},
            {LabelType.Blue, brush_e},
            {LabelType.Grey, brush_f},
            {LabelType.White, brush_g},
            {LabelType.Yellow, brush_h},
            {LabelType.LightBlue, brush_i},
            {LabelType.Light, brush_j}
        };

        /// <summary>
        /// Labels missing from the table fall back to the transparent brush, the same result as
        /// LabelType.None.
        /// </summary>
        public static Brush ConvertLabelToBrush(LabelType label)
        {
            if (_labelDic.ContainsKey(label))
            {
                return _labelDic[label];
            }
            else
            {
                return transparent;
            }
        }

        /// <summary>
        /// Matching relies on brush equality, which for WPF brushes is reference identity. Only
        /// instances taken from this class, through the Brush_* properties or ConvertLabelToBrush,
        /// map back to a label. A new brush with the same colors, null, or any other brush yields
        /// None.
        /// </summary>
        public static LabelType ConvertBrushToLabel(Brush brush)
        {
            if (_labelDic.ContainsValue(brush))
            {
                foreach (var keyValue in _labelDic)
                {
                    if (keyValue.Value.Equals(brush))
                    {
                        return keyValue.Key;
                    }
                }
            }
            return LabelType.None;
        }

        /// <summary>
        /// Each Brush_* property returns the stored field itself, which is what lets
        /// ConvertBrushToLabel recognise it.
        /// </summary>
        public static Brush Brush_A
        {
            get
            {
                return brush_a;
            }
        }

        public static Brush Brush_B
        {
            get
            {
                return brush_b;
            }
        }

        public static Brush Brush_C
        {
            get
            {
                return brush_c;
            }
        }

        public static Brush Brush_D
        {
            get
            {
                return brush_d;
            }
        }

        public static Brush Brush_E
        {
            get
            {
                return brush_e;
            }
        }

        public static Brush Brush_F
        {
            get
            {
                return brush_f;
            }
        }

        public static Brush Brush_G
        {
            get
            {
                return brush_g;
            }
        }

        public static Brush Brush_H
        {
            get
            {
                return brush_h;
            }
        }

        public static Brush Brush_I
        {
            get
            {
                return brush_i;
            }
        }

        public static Brush Brush_J
        {
            get
            {
                return brush_j;
            }
        }

        public static Brush Transparent
        {
            get
            {
                return transparent;
            }
        }
    }
}
