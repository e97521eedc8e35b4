/*
 * Handles mouse input on a sub-effect track in the timeline. Handlers are attached to the track
 * element when it loads and removed when it unloads. A left press selects or toggles a key frame
 * thumb and starts a drag through the shared _keyFrameDragHelper, mouse moves feed it positions,
 * and the left release ends the drag. The _isNeedMouseUp flag carries state from press to release,
 * and model changes to key frame enabling can ask the parent source item to show this effect's
 * track.
 */
using Ellemex.License;
using SelleVan.Common;
using SelleVan.Editing;
using System;
using System.Linq;

using System.Windows;
using System.Windows.Input;
using System.Windows.Shapes;

namespace SelleVan.EditingUI
{
	public class SubEffectItemViewModel : EffectItemViewModel
	{
		/// <summary>
		/// Each read of these properties creates a new DelegateCommand that wraps the matching load
		/// or unload handler.
		/// </summary>
		public ICommand ISubEffectTrackLoaded => new DelegateCommand<object>(OnSubEffectTrackLoaded);
		public ICommand ISubEffectTrackUnLoaded => new DelegateCommand<object>(OnSubEffectTrackUnLoaded);

		/// <summary>
		/// Resolves to the parent when it is a VisualItemViewModel, otherwise null.
		/// </summary>
		public override VisualItemViewModel SelectItem => Parent as VisualItemViewModel;

		public SubEffectItemViewModel(EffectItem item, TreeViewItemViewModel parent) : base(item, parent)
		{

		}
		/// <summary>
		/// The set of handlers added here must match the set removed on unload, or the element
		/// keeps calling into this view model. The context menu is only hooked if it exists at load
		/// time.
		/// </summary>
		private void OnSubEffectTrackLoaded(object sender)
		{
			if (sender is FrameworkElement item)
			{
				item.PreviewMouseLeftButtonDown += SubEffect_PreviewMouseLeftButtonDown;
				item.PreviewMouseMove += SubEffect_PreviewMouseMove;
				item.MouseLeftButtonUp += SubEffect_MouseLeftButtonUp;
				item.PreviewMouseRightButtonDown += SubEffect_PreviewMouseRightButtonDown;
				if(item.ContextMenu != null)
				{
					item.ContextMenu.Opened += SubEffectContextMenu_Opened;
				}
			}
		}
		private void OnSubEffectTrackUnLoaded(object sender)
		{
			if (sender is FrameworkElement item)
			{
				item.PreviewMouseLeftButtonDown -= SubEffect_PreviewMouseLeftButtonDown;
				item.MouseLeftButtonUp -= SubEffect_MouseLeftButtonUp;
				item.PreviewMouseMove -= SubEffect_PreviewMouseMove;
				item.PreviewMouseRightButtonDown -= SubEffect_PreviewMouseRightButtonDown;
				if (item.ContextMenu != null)
				{
					item.ContextMenu.Opened -= SubEffectContextMenu_Opened;
				}
			}
		}
		private void SubEffect_PreviewMouseMove(object sender, MouseEventArgs e)
		{
			// Positions are taken relative to the KeyFramePoint child, the same element passed to
			// StartMove, so drag coordinates share one frame. If that child is missing, the move
			// is ignored.
			var keyFramePoint = (sender as FrameworkElement).FindChildByName("KeyFramePoint");
			if (keyFramePoint is FrameworkElement item)
			{
				_keyFrameDragHelper.Moving(Mouse.GetPosition(item));
			}
		}
		private void SubEffect_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			// Cleared on every press, so only a plain press on an already-selected key frame arms
			// the release logic.
			this._isNeedMouseUp = false;
			VisualItemViewModel parentItem = this.ParentItem as VisualItemViewModel;
			if (parentItem == null || parentItem.IsLocked)
			{
				// A missing or locked parent swallows the press so nothing further reacts.
				e.Handled = true;
				return;
			}
			TimelineViewModel timeline = parentItem.Timeline;
			if (timeline != null && timeline.SelectedTool == ToolButtonValue.Select)
			{
				if (this.IsSelected && this.IsSelectedContent && this.IsKeyFrameEnable && e.OriginalSource is Rectangle && (e.OriginalSource as FrameworkElement).Name == "KeyFrameThumbRectangle" && e.ClickCount == 1)
				{
					var keyFramePoint = (sender as FrameworkElement).FindChildByName("KeyFramePoint");
					KeyFramePropertyViewModel keyFrameViewModel = (e.OriginalSource as FrameworkElement).DataContext as KeyFramePropertyViewModel;
					if (keyFramePoint is FrameworkElement item && keyFrameViewModel != null)
					{
						// Ctrl or Shift toggles this key frame and leaves the other selected key
						// frames as they are.
						if ((Keyboard.Modifiers & (ModifierKeys.Control | ModifierKeys.Shift)) != 0)
						{
							keyFrameViewModel.IsSelected = !keyFrameViewModel.IsSelected;
						}
						else
						{
							if (!keyFrameViewModel.IsSelected)
							{
								ResetKeyFrameSelected();
								keyFrameViewModel.IsSelected = true;
							}
							else
							{
								// The selection is not narrowed yet, so a drag can begin with the
								// whole multi-selection. Narrowing waits for release without a
								// drag.
								_isNeedMouseUp = true;
							}
						}
						if (keyFrameViewModel.IsSelected)
						{
							// A drag starts only while the license limitation value is above zero.
							// 3D transform effects are checked against their own limitation id.
							if (this.EffectType == EffectType.Transform3D && LicenseHelper.GetLimitationValue(LicenseLimitationId.ProVersion3DEffect_Count, false, true) <= 0)
							{
								e.Handled = true;
								return;
							}
							if (this.EffectType != EffectType.Transform3D && LicenseHelper.GetLimitationValue(LicenseLimitationId.ProVersion_KeyFrame_Count, false, true) <= 0)
							{
								e.Handled = true;
								return;
							}
							_keyFrameDragHelper.StartMove(item, Mouse.GetPosition(item), keyFrameViewModel);
						}
					}
				}
			}
			// A press on the background Grid clears key frame selection, whether or not the tool
			// branch ran.
			if (timeline != null
				&& e.OriginalSource is System.Windows.Controls.Grid)
			{
				ResetKeyFrameSelected();
			}
		}
		protected void SubEffect_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
		{
			VisualItemViewModel parentItem = this.ParentItem as VisualItemViewModel;
			if (parentItem == null || parentItem.IsLocked)
			{
				e.Handled = true;
				return;
			}
			TimelineViewModel timeline = parentItem.Timeline;
			if (timeline != null && timeline.SelectedTool == ToolButtonValue.Select)
			{
				if (this.IsSelected && this.IsSelectedContent)
				{
					// Right-clicking an unselected key frame makes it the sole selection, while a
					// selected one keeps the current selection. A click elsewhere clears it.
					if (e.OriginalSource is Rectangle && (e.OriginalSource as FrameworkElement).Name == "KeyFrameThumbRectangle")
					{
						KeyFramePropertyViewModel keyFrameViewModel = (e.OriginalSource as FrameworkElement).DataContext as KeyFramePropertyViewModel;
						if (keyFrameViewModel != null && !keyFrameViewModel.IsSelected)
						{
							ResetKeyFrameSelected();
							keyFrameViewModel.IsSelected = true;
						}
					}
					else
					{
						ResetKeyFrameSelected();
					}
				}
			}
		}
		private void SubEffect_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			// For example, with three key frames selected, pressing one and releasing without
			// moving leaves only that one selected.
			if (!_keyFrameDragHelper.IsInDragging && _isNeedMouseUp)
			{
				// 未拖拽且需要Up的情况下，则选中记录的拖拽对象
				ResetKeyFrameSelected();
				if (_keyFrameDragHelper.DraggingKeyFrame != null)
					_keyFrameDragHelper.DraggingKeyFrame.IsSelected = true;
			}
			_isNeedMouseUp = false;
			// The drag is always ended and the release is marked handled, even when no drag
			// started.
			_keyFrameDragHelper.EndMove();
			e.Handled = true;
		}

		protected virtual void SubEffectContextMenu_Opened(object sender, RoutedEventArgs e)
		{
			ContextMenu_Opened(sender, e);
		}

		protected override void OnModelPropertyChanged(string name)
		{
			base.OnModelPropertyChanged(name);
			// 仅当基础Effect，状态发生改变才触发转换渲染等操作（SubEffect 状态改变不触发转换）
			if (string.Equals(name, nameof(IsKeyFrameEnable)))
			{
				OnKeyFrameEnableChanged();
			}
		}

		private void OnKeyFrameEnableChanged()
		{
			// Only a base effect whose key frames were turned on asks the parent source item to
			// show this track. Turning them off does nothing here.
			if(IsBaseEffect && IsKeyFrameEnable)
			{
				var video = ParentItem as SourceItemViewModel;
				if (video != null)
				{
					video.OnEffectTrackShow(this);
				}
			}
		}
	}
}
