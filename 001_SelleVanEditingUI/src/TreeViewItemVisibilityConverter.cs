/*
 * Decides whether a node in the asset category tree is shown. In portrait-video projects, hidden
 * categories are collapsed, as are effect groups that contain no effect able to show in portrait
 * mode. The group named like the localized "All" string is collapsed unless the converter
 * parameter is a positive integer. Every other node stays visible.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Linq;
using SelleVan.NVResources;

namespace SelleVan.EditingUI
{
	/// <summary>
	/// One-way converter from a tree node view model to Visibility.
	/// </summary>
	public class TreeViewItemVisibilityConverter : IValueConverter
	{
		#region IValueConverter Members

		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			// Unset or null values stay visible rather than collapsing the node.
			if ((value == DependencyProperty.UnsetValue) || (value == null))
				return Visibility.Visible;

			// The parameter works as a flag. Null gives -1 and "0" gives 0, so both hide "All",
			// while "1" shows it. A non-numeric parameter makes ToInt32 throw.
			var showAll = ((parameter == null ? -1 : System.Convert.ToInt32(parameter)) > 0);
			string displayName = null;
			if (value is CategoryViewModel)
			{
				if(TimelineSettingHelper.IsPortraitVideoProject && (!(value as CategoryViewModel).IsVisible))
				{
					return Visibility.Collapsed;
				}
				displayName = (value as CategoryViewModel).Name;
			}
			else if (value is StaticGroupViewModel)
			{
				StaticGroupViewModel sgv = (value as StaticGroupViewModel);
				if (sgv != null)
				{
					displayName = sgv.Name;					
					// The four personal groups (favorites, my effects, my texts, my transitions)
					// skip the portrait check, so they stay visible even with no portrait-capable
					// effect.
					if (TimelineSettingHelper.IsPortraitVideoProject && (displayName != Strings.AssetsManagerGroupFavorites) &&
						(displayName != Strings.AssetsManagerGroupMyEffects) && (displayName != Strings.AssetsManagerGroupMyTexts) && (displayName != Strings.AssetsManagerGroupMyTransitions))
					{
						// Only the first child decides whether the group counts as an effect
						// group. If that child is not an effect, the group is never collapsed by
						// this check.
						if (sgv.Children.Count > 0 && (sgv.Children[0] as EffectAssetViewModel) != null)
						{
							// The group collapses only when none of its children is a
							// portrait-capable effect. For example, three effects all lacking
							// CanShowInPortraitMode give a count of 0, so the result is Collapsed.
							if (sgv.Children.Count(item => (item as EffectAssetViewModel != null) && ((item as EffectAssetViewModel).CanShowInPortraitMode)) == 0)
							{
								return Visibility.Collapsed;
							}
						}
					}
				}
			}
			else if (value is SubGroupViewModel)
			{
				SubGroupViewModel sgv = (value as SubGroupViewModel);
				if (sgv != null)
				{
					displayName = sgv.Name;
					if (TimelineSettingHelper.IsPortraitVideoProject && sgv.Children.Count > 0 && (sgv.Children[0] as EffectAssetViewModel) != null)
					{
						if (sgv.Children.Count(item => (item as EffectAssetViewModel != null) && ((item as EffectAssetViewModel).CanShowInPortraitMode)) == 0)
						{
							return Visibility.Collapsed;
						}
					}
				}
			}
			// This check runs for every node kind that was not already collapsed, comparing the
			// name against the localized string.
			if (!showAll && displayName == Strings.AssetsManagerGroupAll)
			{
				return Visibility.Collapsed;
			}
			return Visibility.Visible;
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			throw new NotImplementedException();
		}

		#endregion
	}
}
