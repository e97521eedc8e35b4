/*
 * Maps an incoming WPF drag to a handler object. GetDragDropType classifies the drag by its source
 * (Windows Explorer files or DragAssets data) and by movie mode, and Create turns that
 * classification into a handler instance. Unknown and AdvModeAsset produce no handler, so every
 * Create path can return null and callers must check for it.
 */
using System.Windows;

using SelleVan.Common;
using SelleVan.Movie.Interface;

namespace SelleVan.EditingUI
{
	public static class DragDropFactory
	{
		public enum DragDropType
		{
			Unknown = 0x00,
			EasyModeExplorer = 0x01,
			AdvModeExplorer,
			EasyModeAsset,
			AdvModeAsset
		}

		/// <summary>
		/// Explorer files are tested before DragAssets data, so a drag carrying both is classified
		/// as an Explorer drag.
		/// </summary>
		private static DragDropType GetDragDropType(DragEventArgs dragArgs, MovieMode movieMode)
		{
			if (dragArgs == null)
			{
				return DragDropType.Unknown;
			}

			bool isFromExplorer = DragDropHelper.IsFromWindowsExplorer(dragArgs);
			if (isFromExplorer)
			{
				if (movieMode == MovieMode.EasyMode)
				{
					return DragDropType.EasyModeExplorer;
				}
				else
				{
					return DragDropType.AdvModeExplorer;
				}
			}
			else if (dragArgs.Data.GetDataPresent(typeof(DragAssets)))
			{
				if (movieMode == MovieMode.EasyMode)
				{
					return DragDropType.EasyModeAsset;
				}
				else
				{
					return DragDropType.AdvModeAsset;
				}
			}
			else
			{
				return DragDropType.Unknown;
			}
		}

		public static IDragDrop Create(DragEventArgs dragArgs, FrameworkElement framework, ViewModeBase viewMode, MovieMode movieMode)
		{
			DragDropType type = GetDragDropType(dragArgs, movieMode);
			if (type == DragDropType.Unknown)
			{
				return null;
			}
			
			return Create(type, framework, viewMode);
		}

		/// <summary>
		/// Only three classifications have a case here; AdvModeAsset falls through to null, as does
		/// Unknown.
		/// </summary>
		public static IDragDrop Create(DragDropType type, FrameworkElement framework, ViewModeBase viewMode)
		{
			switch (type)
			{
				case DragDropType.EasyModeExplorer:
					return new EasyModeExplorerDragDrop(framework, viewMode);
				case DragDropType.EasyModeAsset:
					return new EasyModeAssetDragDrop(framework, viewMode);
				case DragDropType.AdvModeExplorer:
					return new TimelineExplorerDragDrop(framework, viewMode);
			}

			return null;
		}

		public static IExplorerDragDrop CreateExplorerDragDrop(ViewModeBase viewMode, MovieMode movieMode)
		{
			DragDropType type = movieMode == MovieMode.EasyMode ? DragDropType.EasyModeExplorer : DragDropType.AdvModeExplorer;
			// No UI element is passed, so the handler gets a null framework element; the "as" cast
			// yields null if the created handler is not an IExplorerDragDrop.
			return Create(type, null, viewMode) as IExplorerDragDrop;
		}
	}
}
