/*
 * Builds WPF ICollectionView lists of profile attribute items for selection controls, and keeps a
 * view's current item in step with a value. The view builders start from a ProfileAttribute's
 * SupportedItems and keep the entries an encoder property accepts, along with the "keeporiginal"
 * entry and, for resolutions, "custom". They return an empty view when an input is null or the
 * encoder property is unsupported. The encoder-dependent builders copy their filtered items into
 * an array, so each view holds a fixed snapshot. The selection helpers then move a view's current
 * item to a value, or write a picked caption back into a ProfileAttribute.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Data;
using Ellemex.Recode.CommonContracts;
using Ellemex.Recode.CommonContracts.Encoding;
using Ellemex.Recode.Encoding;
using Ellemex.Recode.JobManager;

namespace Ellemex.Recode.Helper
{
    public static class ViewFactory
    {
        /// <summary>
        /// Predicate that replaces the default encoder-support test when callers pass one to the
        /// view builders.
        /// </summary>
        public delegate bool CustomFilter<T>(ProfileAttributeItem<T> item);

        /// <summary>
        /// IDs are compared in lower case, so these entries stay listed whatever the encoder
        /// supports.
        /// </summary>
        private static string[] masterItems = new string[] { "keeporiginal" };
        /// <summary>
        /// Also keeps "custom", and is used only by the resolution view.
        /// </summary>
        private static string[] masterItemsCustom = new string[] { "keeporiginal", "custom" };

        /// <summary>
        /// A null item gives null, which never equals "keeporiginal", so the result is false.
        /// </summary>
        public static bool KeepOriginalFilter<T>(ProfileAttributeItem<T> item) => item?.ID.ToString().ToLower() == "keeporiginal";

        /// <summary>
        /// Compares whole items with Equals. When no item matches, the current item is left as it
        /// was, and the cast of that item is returned, which can differ from value.
        /// </summary>
        public static T UpdateCurrentSelectionSimpleType<T>(this ICollectionView view, T value)
        {
            if (view == null)
                return value;
            foreach (object attributeItem in view)
            {
                if (attributeItem.Equals(value))
                {
                    view.MoveCurrentTo(attributeItem);
                    break;
                }
            }
            return (T)view.CurrentItem;
        }

        /// <summary>
        /// Matches on item ID. Returns value when the current item is missing or already matches;
        /// otherwise it returns the ID of the selection the view already held.
        /// </summary>
        public static T UpdateCurrentSelection<T>(this ICollectionView view, T value)
        {
            if (view == null)
                return value;
            foreach (ProfileAttributeItem<T> attributeItem in view)
            {
                if (attributeItem.ID.Equals(value))
                {
                    view.MoveCurrentTo(attributeItem);
                    break;
                }
            }
            ProfileAttributeItem<T> currentItem = view.CurrentItem as ProfileAttributeItem<T>;
            return currentItem == null || currentItem.ID.Equals(value) ? value : currentItem.ID;
        }

        /// <summary>
        /// Caption match is exact and case-sensitive, and the first match sets the ID. A null view
        /// leaves profileAttribute untouched.
        /// </summary>
        public static void SetAttributeItem<T>(
          this ICollectionView view,
          string value,
          ProfileAttribute<T> profileAttribute)
        {
            if (view == null)
                return;
            foreach (ProfileAttributeItem<T> attributeItem in view)
            {
                if (attributeItem.Caption == value)
                {
                    profileAttribute.ID = attributeItem.ID;
                    return;
                }
            }
            // No caption matched, so the raw string is handed to the attribute's own parser.
            profileAttribute.LoadFromString(value);
        }

        public static ICollectionView EncoderIndependantView<T>(
          ProfileAttribute<T> attribute,
          ViewFactory.ViewSortingMode sorting = ViewFactory.ViewSortingMode.DontCare)
        {
            CollectionViewSource viewSource;
            if (attribute == null)
            {
                viewSource = new CollectionViewSource();
            }
            else
            {
                viewSource = new CollectionViewSource()
                {
                    Source = attribute.SupportedItems
                };
                // Sorts by the NumValue property, looked up by name. DontCare keeps the order of
                // SupportedItems.
                if (sorting != ViewSortingMode.DontCare)
                    viewSource.SortDescriptions.Add(new SortDescription("NumValue", sorting == ViewSortingMode.Descending ? ListSortDirection.Descending : ListSortDirection.Ascending));
            }
            return viewSource.View;
        }

        public static ICollectionView EncoderIndependantView<T>(
          ProfileAttribute<T> attribute,
          CustomFilter<T> CustomFilter)
        {
            // The Where query is not copied into an array, so the filter runs each time the view
            // enumerates its source.
            return attribute == null ? new CollectionViewSource().View : new CollectionViewSource()
            {
                Source = attribute.SupportedItems.Where(o => CustomFilter(o))
            }.View;
        }

        public static ICollectionView EncoderDependantView<T>(
          ProfileAttribute<T> attribute,
          IEncoderProperty<T> encoderProperty,
          CustomFilter<T> CustomFilter = null)
        {
            // With a custom filter, the encoder does not need to report supported items; it must
            // still exist and be supported.
            if (attribute == null || encoderProperty == null || !encoderProperty.IsSupported || CustomFilter == null && !encoderProperty.HasSupportedItems())
                return new CollectionViewSource().View;
            IEnumerable<ProfileAttributeItem<T>> source = attribute.SupportedItems.Where(a =>
            {
                // The default test also drops items whose LicenseLim holds the enum's default
                // value, and then asks the encoder about the ID itself.
                if (CustomFilter == null)
                    return a.LicenseLim != default(RecodeLimitationState) && (masterItems.Contains(a.ID.ToString().ToLower()) || encoderProperty.SupportsValue(a.ID));
                return CustomFilter(a);
            });
            CollectionViewSource viewSource = new CollectionViewSource();
            viewSource.Source = source.ToArray();
            return viewSource.View;
        }

        /// <summary>
        /// The int overload checks each item's NumValue, not its ID.
        /// </summary>
        public static ICollectionView EncoderDependantView<T>(
          ProfileAttribute<T> attribute,
          IEncoderProperty<int> encoderProperty,
          CustomFilter<T> CustomFilter = null,
          bool isHE_ACC = false)
        {
            if (attribute == null || encoderProperty == null || !encoderProperty.IsSupported || CustomFilter == null && !encoderProperty.HasSupportedItems())
                return new CollectionViewSource().View;
            // This branch ignores CustomFilter and builds its own list.
            if (isHE_ACC)
            {
                List<ProfileAttributeItem<AudioBitRate>> profileAttributeItemList = new List<ProfileAttributeItem<AudioBitRate>>();
                List<ProfileAttributeItem<T>> attributeItemList = attribute.SupportedItems.ToList();
                // The loop walks backwards and keeps items up to 96000; the order does not matter
                // because the OrderBy below re-sorts the list.
                for (int index = attributeItemList.Count - 1; index >= 0; --index)
                {
                    if (attributeItemList[index].NumValue <= 96000)
                        profileAttributeItemList.Add(attributeItemList[index] as ProfileAttributeItem<AudioBitRate>);
                }
                // The 32, 48 and 64 entries are added with short captions and still pass the
                // encoder check below.
                ProfileAttributeItem<AudioBitRate> bitRate32Item = ProfileAttributeItem<AudioBitRate>.Create(AudioBitRate.BitRate_32000);
                bitRate32Item.Caption = "32";
                ProfileAttributeItem<AudioBitRate> bitRate48Item = ProfileAttributeItem<AudioBitRate>.Create(AudioBitRate.BitRate_48000);
                bitRate48Item.Caption = "48";
                ProfileAttributeItem<AudioBitRate> bitRate64Item = ProfileAttributeItem<AudioBitRate>.Create(AudioBitRate.BitRate_64000);
                bitRate64Item.Caption = "64";
                profileAttributeItemList.Add(bitRate32Item);
                profileAttributeItemList.Add(bitRate48Item);
                profileAttributeItemList.Add(bitRate64Item);
                // Sorts ascending by NumValue after filtering, so the fixed entries end up in
                // numeric order with the rest.
                IEnumerable<ProfileAttributeItem<AudioBitRate>> source = profileAttributeItemList.Where(a => masterItems.Contains(a.ID.ToString().ToLower()) || encoderProperty.SupportsValue(a.NumValue)).OrderBy(a => a.NumValue);
                CollectionViewSource viewSource = new CollectionViewSource();
                viewSource.Source = source.ToArray();
                return viewSource.View;
            }
            IEnumerable<ProfileAttributeItem<T>> source1 = attribute.SupportedItems.Where(a =>
            {
                if (CustomFilter == null)
                    return masterItems.Contains(a.ID.ToString().ToLower()) || encoderProperty.SupportsValue(a.NumValue);
                return CustomFilter(a);
            });
            CollectionViewSource viewSource1 = new CollectionViewSource();
            viewSource1.Source = source1.ToArray();
            return viewSource1.View;
        }

        public static ICollectionView EncoderDependantView<T>(
          ProfileAttribute<T> attribute,
          IEncoderProperty<double> encoderProperty)
        {
            if (attribute == null || encoderProperty == null || !encoderProperty.IsSupported || !encoderProperty.HasSupportedItems())
                return new CollectionViewSource().View;
            // NumValue is scaled by 1000 before the check; for example, 44100 is tested as 44.1.
            IEnumerable<ProfileAttributeItem<T>> source = attribute.SupportedItems.Where(a => masterItems.Contains((a.ID.ToString().ToLower())) || encoderProperty.SupportsValue(a.NumValue / 1000.0));
            CollectionViewSource viewSource = new CollectionViewSource();
            viewSource.Source = source.ToArray();
            return viewSource.View;
        }

        /// <summary>
        /// Produces the fractions index/till that the encoder supports. With the defaults, the
        /// candidates are 0, 0.2, 0.4, 0.6, 0.8 and 1.0.
        /// </summary>
        public static ICollectionView EncoderDependantDoubleList(
          IEncoderProperty<double> encoderProperty,
          int from = 0,
          int till = 10,
          int step = 2)
        {
            if (encoderProperty == null || !encoderProperty.IsSupported || !encoderProperty.HasSupportedItems())
                return new CollectionViewSource().View;
            List<double> doubleList = new List<double>();
            for (int index = from; index <= till; index += step)
            {
                // The cast to double avoids integer division, which would turn every candidate
                // except the last into 0.
                double fraction = (double)index / till;
                if (encoderProperty.SupportsValue(fraction))
                    doubleList.Add(fraction);
            }
            CollectionViewSource viewSource = new CollectionViewSource();
            viewSource.Source = doubleList;
            return viewSource.View;
        }

        public static ICollectionView EncoderOnlyDependantView<T>(IEncoderProperty<T> encoderProperty)
        {
            // Lists the encoder's own values only when the property has no restriction; otherwise
            // the view is empty.
            if (encoderProperty == null || !encoderProperty.IsSupported || (!encoderProperty.HasSupportedItems() || encoderProperty.Restriction != PropertyRestriction.None))
                return new CollectionViewSource().View;
            // The identity Select plus ToArray gives the view a copy, not the encoder's live
            // collection.
            IEnumerable<T> objs = encoderProperty.SupportedValues.Select(a => a);
            CollectionViewSource viewSource = new CollectionViewSource();
            viewSource.Source = objs.ToArray();
            return viewSource.View;
        }

        public static ICollectionView EncoderResolutionView<T>(
          ProfileAttribute<T> attribute,
          IEncoderProperty<int> encoderWidth,
          IEncoderProperty<int> encoderHeight)
        {
            if (attribute == null || encoderHeight == null || !encoderHeight.IsSupported || (encoderWidth == null || !encoderWidth.IsSupported))
                return new CollectionViewSource().View;
            // NumValue packs width times 10000 plus height; for example, 19201080 is split into
            // width 1920 and height 1080, and both must be supported.
            IEnumerable<ProfileAttributeItem<T>> source = attribute.SupportedItems.Where(a => masterItemsCustom.Contains(a.ID.ToString().ToLower()) || encoderWidth.SupportsValue(a.NumValue / 10000) && encoderHeight.SupportsValue(a.NumValue % 10000));
            CollectionViewSource viewSource = new CollectionViewSource();
            viewSource.Source = source.ToArray();
            return viewSource.View;
        }

        /// <summary>
        /// DontCare adds no sort description; the other two set the NumValue sort direction.
        /// </summary>
        public enum ViewSortingMode
        {
            DontCare,
            Ascending,
            Descending,
        }
    }
}
