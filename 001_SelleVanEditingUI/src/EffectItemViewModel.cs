/*
 * Presents one effect item on the editing timeline as a view model. It mirrors the effect's model
 * keyframes into a collection of KeyFramePropertyViewModel objects and passes the effect's flags
 * through as properties. The constructor copies the existing keyframes and then subscribes to the
 * model's keyframe collection, so later additions and removals in the model reach KeyFrames
 * through the collection-changed handler; Dispose removes that subscription. Context-menu commands
 * and mouse handlers on the loaded view drive keyframe selection, creation, deletion, navigation
 * and dragging. Model changes are wrapped in History.Start/Commit undo units and gated by license
 * limitation values, and the magnet methods compute snap targets for dragged keyframes and show or
 * hide their indicators.
 */
using SelleVan.Assets.Interface;
using SelleVan.AssetsManager;
using SelleVan.Common;
using SelleVan.Editing;
using SelleVan.Movie;
using SelleVan.Movie.Interface;
using SelleVan.Utilities.UndoRedo;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Ellemex.License;

namespace SelleVan.EditingUI
{
	/// <summary>
	/// Timeline view model for an effect item; the wrapped model (_model / DataModel) is cast to
	/// EffectItem throughout, so it must be constructed with an EffectItem.
	/// </summary>
	public class EffectItemViewModel : VisualItemViewModel
	{
		#region Members
		/// <summary>
		/// View models mirroring the model's KeyFrameSet.KeyFrames in the same order; the
		/// collection-changed handler inserts and removes at the model's indices to keep the two
		/// aligned.
		/// </summary>
		private ObservableCollection<KeyFramePropertyViewModel> _keyframes;

		/// <summary>
		/// Keyframes submenu built in InitContextMenu and kept so ContextMenu_Opened can refresh
		/// the enabled state of its commands.
		/// </summary>
		protected MenuItemSource _keyframesMenu;
		/// <summary>
		/// Drag helper: StartMove on left button down over a selected keyframe, Moving on mouse
		/// move, EndMove on left button up.
		/// </summary>
		protected KeyFrameDragHelper _keyFrameDragHelper;
		/// <summary>
		/// Set on left button down when an already selected keyframe is clicked without Ctrl or
		/// Shift; if no drag follows, mouse up narrows the selection to that keyframe.
		/// </summary>
		protected bool _isNeedMouseUp;

		#region MagnetProperties
		/// <summary>
		/// Magnetic objects matched by the last DoGetKeyFrameMagnetPosition call;
		/// DoShowKeyFrameMagnet and DoHideKeyFrameMagnet act on this list.
		/// </summary>
		protected List<IMagneticObject<long>> _magnetItems;

		/// <summary>
		/// Use this to record the current magnet target
		/// </summary>
		protected long _magnetPosition;

		#endregion MagnetProperties

		/// <summary>
		/// Command bound to double-click; CanExecuteExternal always returns true and Execute
		/// forwards to OnDoubleClick.
		/// </summary>
		private class DoubleClickCommand : ViewModelCommandBase<EffectItemViewModel>
		{
			public DoubleClickCommand( EffectItemViewModel viewModel )
				: base( viewModel, true )
			{
			}

			public override bool CanExecuteExternal(object parameter)
			{
				return true;
			}

			public override void Execute( object parameter )
			{
				viewModel.OnDoubleClick();
			}
		}
		#endregion Members

		#region Constructors
		/// <summary>
		/// Wraps each existing model keyframe in the model's order before subscribing, so later
		/// model changes arrive as incremental inserts and removals at matching indices.
		/// </summary>
		public EffectItemViewModel( EffectItem item, TreeViewItemViewModel parent )
			: base( item, parent )
		{
			_keyFrameDragHelper = new KeyFrameDragHelper( this );

			_keyframes = new ObservableCollection<KeyFramePropertyViewModel>();
			
			foreach( KeyFrame k in item.KeyFrameSet.KeyFrames )
			{
				KeyFramePropertyViewModel keyframe = CreateKeyFramePropertyViewModel( k, this );
				this.KeyFrames.Add( keyframe );
			}

			// Dispose removes this subscription.
			item.KeyFrameSet.KeyFrames.CollectionChanged += KetFrameProperties_CollectionChanged;
		}
		#endregion Constructors

		#region Properties
		/// <summary>
		/// Each get returns a new command instance, as do the delegate command properties below;
		/// their CanExecute delegates read the item state at the moment they are queried.
		/// </summary>
		public ICommand IDoubleClickCommand
		{
			get { return new DoubleClickCommand( this ); }
		}

		/// <summary>
		/// Execute runs DeleteEffect and CanExecute follows CanDeleteEffect.
		/// </summary>
		public ICommand IDeleteEffectCommand
		{
			get
			{
				return new DelegateCommand<object>(
					( object param ) =>
					{
						DeleteEffect();
					},
					( object param ) =>
					{
						return CanDeleteEffect();
					} );
			}
		}

		public ICommand ISetKeyframeCommand
		{
			get
			{
				return new DelegateCommand<object>(
					// Execute
					( object param ) =>
					{
						SetKeyframe();
					},
					// CanExecute
					( object param ) =>
					{
						return CanSetKeyframe();
					} );
			}
		}

		public ICommand ISelectKeyframeCommand
		{
			get
			{
				return new DelegateCommand<object>(
					// Execute
					( object param ) =>
					{
						SelectKeyframe();
					},
					// CanExecute
					( object param ) =>
					{
						return CanSelectKeyframe();
					} );
			}
		}

		public ICommand ISelectAllKeyframesCommand
		{
			get
			{
				return new DelegateCommand<object>(
					// Execute
					( object param ) =>
					{
						SelectAllKeyframes();
					},
					// CanExecute
					( object param ) =>
					{
						return CanSelectAllKeyframes();
					} );
			}
		}

		public ICommand IGoPreviousKeyframeCommand
		{
			get
			{
				return new DelegateCommand<object>(
					// Execute
					( object param ) =>
					{
						GoPreviousKeyframe();
					},
					// CanExecute
					( object param ) =>
					{
						return CanGoPreviousKeyframe();
					} );
			}
		}

		public ICommand IGoNextKeyframeCommand
		{
			get
			{
				return new DelegateCommand<object>(
					// Execute
					( object param ) =>
					{
						GoNextKeyframe();
					},
					// CanExecute
					( object param ) =>
					{
						return CanGoNextKeyframe();
					} );
			}
		}

		public ICommand IDeleteKeyframeCommand
		{
			get
			{
				return new DelegateCommand<object>(
					// Execute
					( object param ) =>
					{
						DeleteKeyframe();
					},
					// CanExecute
					( object param ) =>
					{
						return CanDeleteKeyframe();
					} );
			}
		}

		public ICommand IDeleteAllKeyframesCommand
		{
			get
			{
				return new DelegateCommand<object>(
					// Execute
					( object param ) =>
					{
						DeleteAllKeyframes();
					},
					// CanExecute
					( object param ) =>
					{
						return CanDeleteAllKeyframes();
					} );
			}
		}

		/// <summary>
		/// Gets DataModel Model Item GUID
		/// </summary>
		public Guid ID
		{
			get
			{
				// Hard cast, unlike the 'as' casts elsewhere; a model that is not an EffectItem
				// throws InvalidCastException here instead of yielding null.
				return ( (EffectItem)this._model ).NeeGuid;
			}
		}

		/// <summary>
		/// Gets Keyframes
		/// </summary>
		public ObservableCollection<KeyFramePropertyViewModel> KeyFrames
		{
			get 
			{
				return _keyframes; 
			}
		}

		/// <summary>
		/// Gets Property collection
		/// </summary>
		public PropertySet EffectProperty
		{
			get 
			{
				return ( this._model as EffectItem ).EffectProperty; 
			}
		}

		/// <summary>
		/// Gets whether it's built-in
		/// </summary>
		public bool IsBaseEffect
		{
			get 
			{ 
				return ( this._model as EffectItem ).IsBasicEffect; 
			}
		}

		/// <summary>
		/// get Keyframe supported.
		/// </summary>
		public bool IsKeyFrameSupport
		{
			get 
			{ 
				return ( this._model as EffectItem ).IsKeyFrameSupport; 
			}
		}

		/// <summary>
		/// Gets if this effect is a theme
		/// </summary>
		public bool IsEffectTemplate
		{
			// Always false for this type.
			get { return false; }
		}

		/// <summary>
		/// Gets the effect type
		/// </summary>
		public EffectType EffectType
		{
			get
			{
				return ( this._model as EffectItem ).EffectType;
			}
		}

		/// <summary>
		/// Gets whether it's a custom effect
		/// </summary>
		public bool IsCustom
		{
			get
			{					
				return ( this._model as EffectItem ).IsCustom;
			}
		}


		/// <summary>
		/// Gets or sets whether Keyframe is enabled.
		/// </summary>
		public bool IsKeyFrameEnable
		{
			get
			{
				return ( this._model as EffectItem ).IsKeyFrameEnable;
			}
			// Before the model is updated, the toggle is reported to the guide helper with a
			// variant chosen by project kind: portrait projects first, then slideshow mode,
			// otherwise the remaining movie modes; enabling also records an analytics event.
			set
			{
				int empty = 0;
				string sEmpty = "";
				if( value )
				{
					if( TimelineSettingHelper.IsPortraitVideoProject )
					{
						EllemexGuideHelper.Instance.Select( 2, 14, empty, empty, 1, empty, sEmpty, sEmpty );
					}
					else if( EditingViewSolution.CurrentMovieMode == MovieMode.SlideShowMode )
					{
						EllemexGuideHelper.Instance.Select( 2, 14, empty, empty, 2, empty, sEmpty, sEmpty );
					}
					else
					{ // following UBMovieMode and ContinuousMovieMode
						EllemexGuideHelper.Instance.Select( 2, 14, empty, empty, 3, empty, sEmpty, sEmpty );
					}

					GAnalyticsHelper.Instance.TrackEvent( "Level 3", "Use Keyframes", "General", "Editing screen" );
				}
				else
				{
					if( TimelineSettingHelper.IsPortraitVideoProject )
					{
						EllemexGuideHelper.Instance.Select( 2, 1, empty, empty, 1, empty, sEmpty, sEmpty );
					}
					else if( EditingViewSolution.CurrentMovieMode == MovieMode.SlideShowMode )
					{
						EllemexGuideHelper.Instance.Select( 2, 2, empty, empty, 2, empty, sEmpty, sEmpty );
					}
					else
					{ // following UBMovieMode and ContinuousMovieMode
						EllemexGuideHelper.Instance.Select( 2, 3, empty, empty, 3, empty, sEmpty, sEmpty );
					}
				}

				( this._model as EffectItem ).IsKeyFrameEnable = value;

				// Enabling expands the parent track so the keyframe lane is visible, except for a
				// RubberBandingViewModel whose IsRubberBandingView is true.
				if( value )
				{
					if( !( this is RubberBandingViewModel ) || !( this as RubberBandingViewModel ).IsRubberBandingView )
					{
						if( !ParentTrack.IsExpanded )
						{
							ParentTrack.IsExpanded = true;
						}
					}
				}
			}
		}

		/// <summary>
		/// Gets whether there are any Keyframes
		/// </summary>
		public bool HasKeyFrame
		{
			get
			{
				// Keyframes count only while keyframing is enabled: a model with 3 keyframes but
				// IsKeyFrameEnable false reports false, which also makes HasSelectedKeyFrame, the
				// Remove methods and GetSelectedKeyFrames do nothing.
				return ( IsKeyFrameEnable && this.KeyFrames.Count > 0 );
			}
		}

		/// <summary>
		/// Gets whether there are any selected Keyframes
		/// </summary>
		public bool HasSelectedKeyFrame
		{
			get
			{
				bool hasSelectedKeyFrame = false;
				if ( HasKeyFrame )
				{
					hasSelectedKeyFrame = this.KeyFrames.Count( kf => kf.IsSelected ) > 0;
				}
				return hasSelectedKeyFrame;
			}
		}

		/// <summary>
		/// Gets or sets whether this item is visible
		/// </summary>
		public bool IsVisible
		{
			get
			{
				return ( this._model as EffectItem ).IsVisible;
			}
			// No-op when the value equals the model's; otherwise the change is dropped entirely
			// unless the advanced keyframe-editing limitation value is positive.
			set
			{
				if( ( this._model as EffectItem ).IsVisible != value )
				{
					if(LicenseHelper.GetLimitationValue(LicenseLimitationId.EnableAdvanced_KeyframeEditing) <= 0)
					{
						return;
					}

					bool? isRidBlackBarsChanged = null;

					string actionId = "IsVisible";

					// Effect is Black Bars!
					if( ( this._model as EffectItem ).NeeGuid.Equals( EffectGuids.PillarBoxFiller ) )
					{
						// The black-bar filler effect gets its own undo action name and also
						// triggers the property panel's black-bar handling below.
						actionId = value ? "RidBlackBars" : "UndoRidBlackBars";
						isRidBlackBarsChanged = value;
					}

					// Opens an undo unit tied to OnTimelineChanged; the model change and any
					// property panel update are committed together as one unit.
					History.Start( actionId, EditingViewSolution.OnTimelineChanged );
					( this._model as EffectItem ).IsVisible = value;

					if( isRidBlackBarsChanged.HasValue && EditingViewSolution.EditViewModel.PropertyViewModel != null )
					{
						if( isRidBlackBarsChanged == true )
						{
							// Only when black-bar removal is turned on is the primary source item
							// prepared first; both directions then update the panel's properties.
							EditingViewSolution.EditViewModel.PropertyViewModel.GetPrimarySourceItem().PrepareForBlackBarRemoval( EditingViewSolution.Current.Setting );
						}

						EditingViewSolution.EditViewModel.PropertyViewModel.UpdatePropertiesForRidBlackBars( isRidBlackBarsChanged == true, true );
					}

					History.Commit();
				}
			}
		}

		/// <summary>
		/// Gets supported interpolation type combination
		/// </summary>
		public InterpolateMethod SupportedInterpolateMethods
		{
			get
			{
				return ( this._model as EffectItem ).SupportedInterpolateMethods;
			}
		}

		/// <summary>
		/// Gets or sets the current interpolation type, only IInterpolateMethod please
		/// </summary>
		public InterpolateMethod InterpolateMethod
		{
			get
			{
				return ( this._model as EffectItem ).InterpolateMethod;
			}
			set
			{
				// Writes to the model only when the value differs from the current one.
				if( value != this.InterpolateMethod )
				{
					( this._model as EffectItem ).InterpolateMethod = value;
				}
			}
		}

		public bool IsKeyFramePoint
		{
			get
			{
				return ( this._model as EffectItem ).IsKeyFramePoint;
			}
		}

		public bool IsKeyFrameLimited
		{
			get
			{
				return ( (EffectItem)this._model ).IsKeyFrameLimited;
			}
		}

		public bool IsPropertyExpanded
		{
			get { return ( this._model as EffectItem ).IsPropertyExpanded; }
			set { ( this._model as EffectItem ).IsPropertyExpanded = value; }
		}

		public bool IsReadOnly
		{
			get
			{
				return ( this._model as EffectItem ).IsReadOnly;
			}
		}
		#endregion Properties

		#region Event Handlers

		/// <summary>
		/// Called when the content of KeyFramePropertyies is changed
		/// </summary>
		/// <param name="sender">The Collection sender</param>
		/// <param name="e">event arguments</param>
		protected virtual void KetFrameProperties_CollectionChanged( object sender, NotifyCollectionChangedEventArgs e )
		{
			// Keeps KeyFrames index-aligned with the model's keyframe collection.
			switch( e.Action )
			{
				case NotifyCollectionChangedAction.Add:
					// Only the first of NewItems is wrapped, at NewStartingIndex; for example, a
					// keyframe added at model index 2 becomes KeyFrames[2].
					if( e.NewItems.Count > 0 )
					{
						KeyFramePropertyViewModel keyframe = CreateKeyFramePropertyViewModel( e.NewItems[ 0 ] as KeyFrame, this );

						this.KeyFrames.Insert( e.NewStartingIndex, keyframe );

						OnKeyframeAdded( keyframe );
					}
					break;

				case NotifyCollectionChangedAction.Remove:
					// An index past the mirror's end is ignored. OnKeyframeRemoved runs before
					// Dispose so overrides still receive a live view model.
					if( e.OldStartingIndex < this.KeyFrames.Count )
					{
						OnKeyframeRemoved( this.KeyFrames[ e.OldStartingIndex ] );

						this.KeyFrames[ e.OldStartingIndex ].Dispose();
						this.KeyFrames.RemoveAt( e.OldStartingIndex );
					}
					break;

				case NotifyCollectionChangedAction.Reset:
					// Disposes and removes from the last index down, so the indices still to visit
					// stay valid during removal.
					for( int index = this.KeyFrames.Count - 1; index >= 0; index-- )
					{
						this.KeyFrames[ index ].Dispose();
						this.KeyFrames.RemoveAt( index );
					}
					break;

				case NotifyCollectionChangedAction.Replace:
					// Replace and Move are logged as errors and leave KeyFrames unchanged.
					NVTrace.ErrorOutput( "[EffectItemViewModel] KetFrameProperties NotifyCollectionChangedAction.Replace" );
					break;

				case NotifyCollectionChangedAction.Move:
					NVTrace.ErrorOutput( "[EffectItemViewModel] KetFrameProperties NotifyCollectionChangedAction.Move" );
					break;
			}
		}

		/// <summary>
		/// Factory used both for the initial wrapping and for incremental adds; subclasses can
		/// override it to supply their own keyframe view model type.
		/// </summary>
		protected virtual KeyFramePropertyViewModel CreateKeyFramePropertyViewModel( KeyFrame k, EffectItemViewModel v )
		{
			return new KeyFramePropertyViewModel( k, v )
			{
			};
		}

		/// <summary>
		/// Reset Keyframe IsSelected status
		/// </summary>
		internal void ResetKeyFrameSelected()
		{
			// Only touches keyframes that are currently selected.
			foreach( var kfItem in KeyFrames )
			{
				if( kfItem.IsSelected )
				{
					kfItem.IsSelected = false;
				}
			}
		}

		/// <summary>
		/// Paste Keyframes.
		/// </summary>
		/// <param name="copyKeyframes">The keyframes to be pasted</param>
		internal void PasteKeyFrams(IDictionary<EffectItem, IList<KeyFrame>> copyKeyframes)
		{
			(this._model as EffectItem).PasteKeyframes(copyKeyframes);
		}

		/// <summary>
		/// Check whether the input keyframes can be pasted.
		/// </summary>
		/// <param name="copyKeyframes">The keyframes to be pasted</param>
		/// <returns>True for can be pasted</returns>
		internal bool CanPasteKeyFrames(IDictionary<EffectItem, IList<KeyFrame>> copyKeyframes)
		{
			return (this._model as EffectItem).CanPasteKeyframes(copyKeyframes);
		}

		/// <summary>
		/// Remove selected keyframes
		/// </summary>
		internal void RemoveSelectedKeyFrames()
		{
			// Model keyframes are removed one at a time in ascending position order; each removal
			// comes back through the collection-changed handler, which disposes the matching view
			// model. DeleteKeyframe wraps this call in an undo unit.
			if ( HasKeyFrame )
			{
				// The selected list is a snapshot taken with ToList before any removal, so
				// removals do not disturb the iteration.
				List<KeyFrame> selectedKeyFrames = GetSelectedKeyFramesInteral();
				if ( selectedKeyFrames != null )
				{
					foreach ( var keyframe in selectedKeyFrames )
					{
						(this._model as EffectItem).RemoveKeyFrame( keyframe );
					}
				}
			}
		}

		/// <summary>
		/// Remove all keyframes
		/// </summary>
		internal void RemoveAllKeyFrames()
		{
			if ( HasKeyFrame )
			{
				// Same snapshot approach as above, but covering every keyframe regardless of
				// selection; DeleteAllKeyframes supplies the undo unit.
				List<KeyFrame> selectedKeyFrames = GetKeyFramesInteral();
				if ( selectedKeyFrames != null )
				{
					foreach ( var keyframe in selectedKeyFrames )
					{
						(this._model as EffectItem).RemoveKeyFrame( keyframe );
					}
				}
			}
		}

		/// <summary>
		/// Get Selected keyframes
		/// </summary>
		/// <returns>The Dictionary include selected Keyframes</returns>
		internal IDictionary<EffectItem, IList<KeyFrame>> GetSelectedKeyFrames()
		{
			// Returns null when keyframing is disabled or there are no keyframes; otherwise a
			// single-entry map from this effect's model to its selected keyframes, whose list is
			// null if none are selected.
			if ( HasKeyFrame )
			{
				return new Dictionary<EffectItem, IList<KeyFrame>>
					{
					    {DataModel as EffectItem, GetSelectedKeyFramesInteral()}
					};
			}
			return null;
		}

		public void CreateKeyFrame()
		{
			// Converts the timeline playhead to item-relative time: playhead 5000 with StartTime
			// 2000 creates the keyframe at 3000.
			long createTime = ( this.GetRootElement() as TimelineViewModel ).CurrentTime - this.StartTime;

			CreateKeyFrame(createTime);     
		}

		public void CreateKeyFrame(long time)
		{
			// A PipEffect needs the advanced keyframe-editing limitation value to be positive, and
			// every other effect type needs the basic one; a failed check returns silently without
			// an undo unit.
			if(this.EffectType == EffectType.PipEffect)
			{
				// Check for NOT premium
				if(LicenseHelper.GetLimitationValue(LicenseLimitationId.EnableAdvanced_KeyframeEditing) <= 0)
				{
					return;
				}
			}
			else if(LicenseHelper.GetLimitationValue(LicenseLimitationId.EnableBasic_KeyframeEditing) <= 0)
			{
				return;
			}

			// The model call is wrapped in a single undo unit.
			History.Start( "UndoUnit_CreateKeyFrame" );
			(this._model as EffectItem).CreateKeyFrame( time );
			History.Commit();
		}

		public void RemoveKeyFrame()
		{
			if(this.EffectType == EffectType.PipEffect)
			{
				// Check for NOT premium
				if(LicenseHelper.GetLimitationValue(LicenseLimitationId.EnableAdvanced_KeyframeEditing) <= 0)
				{
					return;
				}
			}
			else if(LicenseHelper.GetLimitationValue(LicenseLimitationId.EnableBasic_KeyframeEditing) <= 0)
			{
				return;
			}

			// Removes the keyframe at the playhead, converted to item-relative time in the same
			// way as CreateKeyFrame.
			long removeTime = ( this.GetRootElement() as TimelineViewModel ).CurrentTime - this.StartTime;
			// For opening/closing credits generators the undo unit carries no extra action; other
			// asset types attach an action unit that calls OnEffectPropertiesChanged with this
			// item's range (StartTime, Duration).
			if ( AssetType == AssetType.OpeningClosingCreditsGenerator )
			{
				History.Start( "UndoUnit_RemoveKeyFrame" );
			}
			else
			{
				History.Start( "UndoUnit_RemoveKeyFrame", new ActionUndoUnit<TimelineRange>( EditingViewSolution.OnEffectPropertiesChanged, new TimelineRange( StartTime, Duration ) ) );
			}
			(this._model as EffectItem).RemoveKeyFrame( removeTime );
			History.Commit();
		}

		public void RemoveKeyFrame(KeyFrame keyframe)
		{
			if(this.EffectType == EffectType.PipEffect)
			{
				// Check for NOT premium
				if(LicenseHelper.GetLimitationValue(LicenseLimitationId.EnableAdvanced_KeyframeEditing) <= 0)
				{
					return;
				}
			}
			else if(LicenseHelper.GetLimitationValue(LicenseLimitationId.EnableBasic_KeyframeEditing) <= 0)
			{
				return;
			}

			if ( AssetType == AssetType.OpeningClosingCreditsGenerator )
			{
				History.Start( "UndoUnit_RemoveKeyFrame" );
			}
			else
			{
				History.Start( "UndoUnit_RemoveKeyFrame", new ActionUndoUnit<TimelineRange>( EditingViewSolution.OnEffectPropertiesChanged, new TimelineRange( StartTime, Duration ) ) );
			}			
			(this._model as EffectItem).RemoveKeyFrame( keyframe );
			History.Commit();
		}

		public void RemoveSelfFromSourceItem()
		{
			// Requires a SourceItemViewModel ancestor; the model is removed through that clip's
			// custom-effect list.
			var parent = FindParent<SourceItemViewModel>();
			parent.RemoveCustomEffectItem( (EffectItem)this._model );
		}

		public void UpdateEffectPropery()
		{
			// Forwards a current-time change to the model; does nothing if the model is not an
			// EffectItem.
			EffectItem effectItem = this._model as EffectItem;
			if( effectItem != null )
			{
				effectItem.OnCurrentTimeChanged();
			}
		}

		/// <summary>
		/// Is master effect item.
		/// </summary>
		internal bool IsMasterEffectItem
		{
			get
			{
				// True when Parent is null or not a VisualItemViewModel; InitContextMenu,
				// CanDeleteEffect and OnDoubleClick treat such items as effect-track items rather
				// than effects attached to a clip.
				return this.ParentItem == null;
			}
		}

		/// <summary>
		/// Called to get selected Keyframes
		/// </summary>
		/// <returns>The sorted selected Keyframes. Sort rule: TimelinePosition increase.</returns>
		internal List<KeyFrame> GetSelectedKeyFramesInteral()
		{
			// Returns the model keyframes, not their view models, sorted by Position ascending, or
			// null when none are selected, so callers must check for null.
			var kfs = from kf in this.KeyFrames
					  where kf.IsSelected
					  select kf.DataModel;

			if (kfs != null && kfs.Count() > 0)
			{
				var selctedKfs = kfs.ToList();
				selctedKfs.Sort( ( v1, v2 ) => { return v1.Position.CompareTo( v2.Position ); } );
				return selctedKfs;
			}

			return null;
		}

		/// <summary>
		/// Called to get all Keyframes
		/// </summary>
		/// <returns>The sorted selected Keyframes. Sort rule: TimelinePosition increase.</returns>
		internal List<KeyFrame> GetKeyFramesInteral()
		{
			// Same as above but over all keyframes; returns null only when KeyFrames is empty.
			var kfs = from kf in this.KeyFrames
					  select kf.DataModel;

			if (kfs != null && kfs.Count() > 0)
			{
				var selctedKfs = kfs.ToList();
				selctedKfs.Sort( ( v1, v2 ) => { return v1.Position.CompareTo( v2.Position ); } );
				return selctedKfs;
			}

			return null;
		}

		/// <summary>
		/// Is called when "Delete" menu item was clicked.
		/// </summary>
		private void DeleteEffect()
		{
			// Runs the shared timeline delete command with a null parameter, and only when that
			// command reports it can execute.
			if (TimelineCommands.DeleteItemsCommand.CanExecute( null ))
			{
				TimelineCommands.DeleteItemsCommand.Execute( null );
			}
		}

		/// <summary>
		/// Is called before context menu item "Delete" was opened.
		/// </summary>
		/// <returns>True, if the related functions is allowed in current conditions.</returns>
		private bool CanDeleteEffect()
		{
			// Clip-attached effects are deletable unless they are base effects; effect-track items
			// defer to the timeline delete command.
			if (!this.IsMasterEffectItem)
			{
				return !this.IsBaseEffect;
			}

			return TimelineCommands.DeleteItemsCommand.CanExecute( null );
		}

		/// <summary>
		/// Gets whether this effect can be added to favorites.
		/// </summary>
		/// <returns>True, if the effect can be added to favorites.</returns>
		protected override bool CanAddToFavorites()
		{
			// The black-bar filler effect is never offered as a favorite; other effects need an
			// EffectItem model that is not read-only.
			if ( this._model is EffectItem && ( this._model as EffectItem ).NeeGuid == EffectGuids.PillarBoxFiller )
			{
				return false;
			}

			EffectItem effectItem = this._model as EffectItem;
			return effectItem != null && !effectItem.IsReadOnly;
		}

		/// <summary>
		/// Fill the context menu and bind context menu with related items.
		/// </summary>
		protected override void InitContextMenu()
		{
			// Menu order: Paste, a separator (null entries), the Keyframes submenu, a separator,
			// Add to favorites plus a separator for non-base effects, Delete, then a clip-marker
			// submenu for effect-track items.
			this.MenuActions.Add( new MenuItemSource( ClipMenuStringPaste, IPasteItemsCommand ) );
			this.MenuActions.Add( null );

			this._keyframesMenu = new MenuItemSource( ClipMenuStringKeyframes, null );
			this._keyframesMenu.Items.Add( new MenuItemSource( ClipMenuStringSetKeyframe, ISetKeyframeCommand ) );
			this._keyframesMenu.Items.Add( new MenuItemSource( ClipMenuStringSelectKeyframe, ISelectKeyframeCommand ) );
			this._keyframesMenu.Items.Add( new MenuItemSource( ClipMenuStringSelectAllKeyframes, ISelectAllKeyframesCommand ) );
			this._keyframesMenu.Items.Add( new MenuItemSource( ClipMenuStringGoPrevioustKeyframe, IGoPreviousKeyframeCommand ) );
			this._keyframesMenu.Items.Add( new MenuItemSource( ClipMenuStringGoNextKeyframe, IGoNextKeyframeCommand ) );
			this._keyframesMenu.Items.Add( new MenuItemSource( ClipMenuStringDeletetKeyframe, IDeleteKeyframeCommand ) );
			this._keyframesMenu.Items.Add( new MenuItemSource( ClipMenuStringDeleteAllKeyframes, IDeleteAllKeyframesCommand ) );
			this.MenuActions.Add( this._keyframesMenu );

			this.MenuActions.Add( null );

			if (!this.IsBaseEffect)
			{
				this.MenuActions.Add( new MenuItemSource( ClipMenuStringAddToFavorite, AddToFavoritesCommand ) );
				this.MenuActions.Add( null );
			}

			this.MenuActions.Add( new MenuItemSource( ClipMenuStringDelete, IDeleteEffectCommand ) );

			// For effect items on the effect track.
			if (this.IsMasterEffectItem)
			{
				var clipMarkerItem = new MenuItemSource(ClipMenuStringClipMarker, null);
				clipMarkerItem.Items.Add(new ClipMarkerMenuItemSource(ClipMenuStringSetMarker, ISetClipMarkerCommand));
				clipMarkerItem.Items.Add( new MenuItemSource( ClipMenuStringPreviousMarker, IPreviousClipMarkerCommand ) );
				clipMarkerItem.Items.Add( new MenuItemSource( ClipMenuStringNextMarker, INextClipMarkerCommand ) );
				clipMarkerItem.Items.Add( new MenuItemSource( ClipMenuStringDeleteMarker, IDeleteClipMarkerCommand ) );
				clipMarkerItem.Items.Add( new MenuItemSource( ClipMenuStringDeleteAllMarkers, IDeleteAllClipMarkersCommand ) );
				this.MenuActions.Add( clipMarkerItem );
			}
		}

		/// <summary>
		/// Handles context menu's Opened event.
		/// </summary>
		/// <param name="sender">Sender object</param>
		/// <param name="e">Event argument</param>
		protected override void ContextMenu_Opened( object sender, RoutedEventArgs e )
		{
			base.ContextMenu_Opened( sender, e );

			// The submenu commands are built once in InitContextMenu, so their enabled state is
			// re-queried each time the menu opens; it depends on the playhead and keyframe
			// selection.
			if ( _keyframesMenu != null && _keyframesMenu.Items.Count > 0)
			{
				foreach( var item in _keyframesMenu.Items )
				{
					if (item != null)
					{
						var dc = item.Command as DelegateCommand<object>;
						if (dc != null)
						{
							dc.RaiseCanExecuteChanged();
						}
					}
				}
			}
		}

		/// <summary>
		/// Called when a new KeyFramePropertyViewModel is created and inserted into KeyFrames
		/// </summary>
		/// <param name="keyframe">The inserted KeyFramePropertyViewModel.</param>
		protected virtual void OnKeyframeAdded( KeyFramePropertyViewModel keyframe )
		{
			// Note: conditions based on the order of effect's keyframe is in creation.
			// isn't sticky
			// parent track is collapsed
			// is not in undo-redo operation
			// is not in replace role operation. (When replace effect role, the effect items create keyframe from editor item)
			// optional: is not rubber-banding view.
			if (!this.ParentTrack.IsExpanded
				&& !keyframe.IsSticky
				&& !this.ParentTrack.DataModel.IsInReplacing
				&& !this.Timeline.UndoHistory.IsInUndoRedo)
			{
				// Expansion is skipped for a RubberBandingViewModel while it shows its
				// rubber-banding view.
				if ( ! ( this is RubberBandingViewModel ) || !( this as RubberBandingViewModel ).IsRubberBandingView )
				{
					this.ParentTrack.IsExpanded = true;
				}
			}

			// After any add, whether or not the track expanded, this item becomes the timeline's
			// selector, as OnKeyframeRemoved also does.
			TimelineViewModel timelineViewModel = FindParent<TimelineViewModel>();
			if( timelineViewModel != null )
			{
				timelineViewModel.SetSelector( this );
			}
		}

		/// <summary>
		/// Called when an existing KeyFramePropertyViewModel is removed from KeyFrames
		/// </summary>
		/// <param name="keyframe">The removed KeyFramePropertyViewModel.</param>
		protected virtual void OnKeyframeRemoved( KeyFramePropertyViewModel keyframe )
		{
			TimelineViewModel timelineViewModel = FindParent<TimelineViewModel>();
			if ( timelineViewModel != null )
			{
				timelineViewModel.SetSelector( this );
			}
		}

		private void keyframe_PropertyChanged( object sender, PropertyChangedEventArgs e )
		{
			// Only IsSelected changes are acted on; this handler is attached in OnLoaded and
			// detached in OnUnLoaded.
			if ( e.PropertyName.Equals( "IsSelected" ) )
			{
				OnKeyframeSelectionChanged();
			}
		}

		protected virtual void OnKeyframeSelectionChanged()
		{
			// Becomes the timeline selector only when some keyframe is selected; deselection
			// leaves the selector unchanged.
			if ( this.HasSelectedKeyFrame )
			{
				TimelineViewModel timelineViewModel = FindParent<TimelineViewModel>();
				if ( timelineViewModel != null )
				{
					timelineViewModel.SetSelector( this );
				}
			}
		}


		private void SetKeyframe()
		{
			if ( this.CanSetKeyframe() )
			{
				// The condition is checked again before creating; the time passed is the playhead
				// minus StartTime.
				CreateKeyFrame( this.CurrentTime - this.StartTime );
			}
		}

		private bool CanSetKeyframe()
		{
			if ( !this.IsKeyFrameEnable )
			{
				return false;
			}

			// Requires the item to be selected, the playhead inside [StartTime, StartTime +
			// Duration] inclusive, and no keyframe exactly at the playhead; with StartTime 2000
			// and Duration 1000, playheads 2000 through 3000 qualify.
			return this.IsSelected
				&& this.CurrentTime >= this.StartTime && this.CurrentTime <= this.StartTime + this.Duration
				&& this.GetCurrentKeyframe( this.CurrentTime ) == null;
		}

		private void SelectKeyframe()
		{
			// Matches only a keyframe whose TimelinePosition equals the playhead exactly.
			KeyFramePropertyViewModel keyframeVM = this.GetCurrentKeyframe( this.CurrentTime );

			if ( keyframeVM != null
				&& !keyframeVM.IsSelected )
			{
				keyframeVM.IsSelected = true;
			}
		}

		private bool CanSelectKeyframe()
		{
			if ( !this.IsKeyFrameEnable )
			{
				return false;
			}

			KeyFramePropertyViewModel keyframeVM = this.GetCurrentKeyframe( this.CurrentTime );

			if ( keyframeVM != null
				&& !keyframeVM.IsSelected )
			{
				return true;
			}

			return false;
		}

		private void SelectAllKeyframes()
		{
			foreach ( KeyFramePropertyViewModel kf in this.KeyFrames )
			{
				if ( !kf.IsSelected )
				{
					kf.IsSelected = true;
				}
			}
		}

		private bool CanSelectAllKeyframes()
		{
			if ( !this.IsKeyFrameEnable )
			{
				return false;
			}

			return this.KeyFrames.Count > 0;
		}

		private void GoPreviousKeyframe()
		{
			// Picks the nearest keyframe strictly before the playhead and moves the playhead
			// there; keyframes at 1000, 2500 and 4000 with playhead 3000 give 2500.
			// CanGoPreviousKeyframe ensures at least one candidate exists.
			KeyFramePropertyViewModel keyframeVM = this.KeyFrames.Where( kf => kf.TimelinePosition < this.CurrentTime ).ToList().OrderBy( kf => kf.TimelinePosition ).Last();

			if( keyframeVM != null )
			{
				TimelineViewModel timelineVM = FindParent<TimelineViewModel>();

				if( timelineVM != null )
				{
					timelineVM.SetCurrentTime( keyframeVM.TimelinePosition );
				}
			}
		}

		private bool CanGoPreviousKeyframe()
		{
			if ( !this.IsKeyFrameEnable )
			{
				return false;
			}

			return this.KeyFrames.Any( kf => kf.TimelinePosition < this.CurrentTime );
		}

		private void GoNextKeyframe()
		{
			// Nearest keyframe strictly after the playhead; with the same keyframes and playhead
			// 3000 this gives 4000.
			KeyFramePropertyViewModel keyframeVM = this.KeyFrames.Where( kf => kf.TimelinePosition > this.CurrentTime ).ToList().OrderBy( kf => kf.TimelinePosition ).First();

			if( keyframeVM != null )
			{
				TimelineViewModel timelineVM = FindParent<TimelineViewModel>();

				if( timelineVM != null )
				{
					timelineVM.SetCurrentTime( keyframeVM.TimelinePosition );
				}
			}
		}

		private bool CanGoNextKeyframe()
		{
			if ( !this.IsKeyFrameEnable )
			{
				return false;
			}

			return this.KeyFrames.Any( kf => kf.TimelinePosition > this.CurrentTime );
		}

		private void DeleteKeyframe()
		{
			if(this.EffectType == EffectType.PipEffect)
			{
				// Check for NOT premium
				if(LicenseHelper.GetLimitationValue(LicenseLimitationId.EnableAdvanced_KeyframeEditing) <= 0)
				{
					return;
				}
			}
			else if(LicenseHelper.GetLimitationValue(LicenseLimitationId.EnableBasic_KeyframeEditing) <= 0)
			{
				return;
			}

			// All selected keyframes are removed inside one undo unit.
			History.Start("Delete key frames");
			this.RemoveSelectedKeyFrames();
			History.Commit();
		}

		private bool CanDeleteKeyframe()
		{
			if ( !this.IsKeyFrameEnable )
			{
				return false;
			}

			return this.KeyFrames.Where( kf => kf.IsSelected ).Count() > 0;
		}

		private void DeleteAllKeyframes()
		{
			if(this.EffectType == EffectType.PipEffect)
			{
				// Check for NOT premium
				if(LicenseHelper.GetLimitationValue(LicenseLimitationId.EnableAdvanced_KeyframeEditing) <= 0)
				{
					return;
				}
			}
			else if(LicenseHelper.GetLimitationValue(LicenseLimitationId.EnableBasic_KeyframeEditing) <= 0)
			{
				return;
			}

            History.Start( "Delete all key frames" );
			this.RemoveAllKeyFrames();
			History.Commit();
		}

		private bool CanDeleteAllKeyframes()
		{
			if ( !this.IsKeyFrameEnable )
			{
				return false;
			}

			return this.KeyFrames.Count > 0;
		}

		/// <summary>
		/// Exact match on TimelinePosition; returns the first matching keyframe, or null if none
		/// matches.
		/// </summary>
		private KeyFramePropertyViewModel GetCurrentKeyframe( long currentTime )
		{
			foreach ( KeyFramePropertyViewModel keyframe in this.KeyFrames )
			{
				if ( keyframe.TimelinePosition == currentTime )
				{
					return keyframe;
				}
			}
			return null;
		}

		protected long CurrentTime
		{
			get
			{
				// Returns 0 when no TimelineViewModel ancestor is found.
				TimelineViewModel timelineVM = FindParent<TimelineViewModel>();
				if ( timelineVM != null )
				{
					return timelineVM.CurrentTime;
				}
				return 0;
			}
		}

		protected VisualItemViewModel ParentItem
		{
			get
			{
				return Parent as VisualItemViewModel;
			}
		}

		/// <summary>
		/// When this item is double clicked
		/// </summary>
		private void OnDoubleClick()
		{
			// Publishes a select action for this item, then opens the property tab if the effect
			// palette or its property section is collapsed.
			EditingSolution.GetEvent<ItemActionEvent>().Publish( new ItemActionEventArgs( ItemAction.Select, (IMovieItem)DataModel, -1, -1 ) );

			if ( !EditingViewSolution.EditViewModel.IsEffectPaletteExpanded || !EditingViewSolution.EditViewModel.EffectPaletteViewModel.IsPropertyExpanded )
			{
				EditingSolution.GetEvent<PropertyExpandTabEvent>().Publish( EventArgs.Empty );
			}

			TimelineViewModel timerLineVM = FindParent<TimelineViewModel>();
			if( timerLineVM != null )
			{
				long startTime = 0, endTime = 0;

				// The range to check is the item's own span for effect-track items and the parent
				// clip's span for clip-attached ones; if the parent is not a SourceItemViewModel,
				// the range stays 0 to 0 and the playhead is not moved.
				if( this.IsMasterEffectItem )
				{
					startTime = this.StartTime;
					endTime = this.StartTime + this.Duration;
				}
				else
				{
					SourceItemViewModel clip = Parent as SourceItemViewModel;
					if( clip != null )
					{
						startTime = clip.StartTime;
						endTime = clip.StartTime + clip.Duration;
					}
				}

				if( startTime < endTime )
				{
					// When the playhead lies outside the inclusive range, a time-show change
					// toward the range start is published: with range 2000 to 3000 and playhead
					// 5000, 2000 is requested.
					if ( timerLineVM.CurrentTime < startTime || timerLineVM.CurrentTime > endTime )
					{
						EditingSolution.GetEvent<MovieTimeShowChangedEvent>().Publish( new MovieTimeShowChangedEventArgs( this.CurrentTime, startTime ) );
					}
				}
			}

			// Clip-attached effects are expanded within their clip; effect-track items ask the
			// property panel to update for this item.
			if ( !this.IsMasterEffectItem )
			{
				SourceItemViewModel clip = Parent as SourceItemViewModel;
				if ( clip != null )
				{
					clip.ExpandEffect( this );
				}
			}
			else
			{
				EditingSolution.GetEvent<PropertyActionEvent>().Publish( new PropertyActionEventArgs( PropertyAction.Update, this ) );
			}
		}
		#endregion Event Handlers

		#region Event handlers

		/// <summary>
		/// Called when item was just loaded.
		/// </summary>
		/// <param name="sender">Sender object</param>
		protected override void OnLoaded( Object sender )
		{
			base.OnLoaded( sender );

			// The view's preview mouse handlers drive keyframe selection and dragging; OnUnLoaded
			// detaches the same handlers.
			FrameworkElement effectView = sender as FrameworkElement;
			if ( effectView != null )
			{
				effectView.PreviewMouseLeftButtonDown += MasterEffectView_PreviewMouseLeftButtonDown;
				effectView.PreviewMouseMove += MasterEffectView_PreviewMouseMove;
				effectView.PreviewMouseLeftButtonUp += MasterEffectView_PreviewMouseLeftButtonUp;
				effectView.PreviewMouseRightButtonDown += MasterEffectView_PreviewMouseRightButtonDown;
			}

			// Only keyframes present at load time are subscribed here.
			foreach(var keyframe in this.KeyFrames)
			{
				keyframe.PropertyChanged += keyframe_PropertyChanged;
			}
		}

		protected void MasterEffectView_PreviewMouseRightButtonDown( object sender, MouseButtonEventArgs e )
		{
			// A right-click on a keyframe thumb of a selected item with selected content makes an
			// unselected keyframe the only selection and leaves an existing selection unchanged.
			if ( e.OriginalSource is System.Windows.Shapes.Rectangle && ( e.OriginalSource as FrameworkElement ).Name == "KeyFrameThumbRectangle" )
			{
				if ( this.IsSelected
					&& this.IsSelectedContent )
				{
					KeyFramePropertyViewModel keyframe = ( e.OriginalSource as FrameworkElement ).DataContext as KeyFramePropertyViewModel;

					if ( keyframe != null
						&& !keyframe.IsSelected )
					{
						this.ResetKeyFrameSelected();
						keyframe.IsSelected = true;
					}
				}

				return;
			}
		}

		/// <summary>
		/// Callback for MasterEffectView.PreviewMouseLeftButtonUp
		/// </summary>
		/// <param name="sender">Sender object</param>
		/// <param name="e">Event argument</param>
		private void MasterEffectView_PreviewMouseLeftButtonUp( object sender, MouseButtonEventArgs e )
		{
			// A click on an already selected keyframe with no drag narrows the selection to that
			// keyframe; the flag is then cleared and any drag is ended.
			if ( !_keyFrameDragHelper.IsInDragging && _isNeedMouseUp )
			{
				this.ResetKeyFrameSelected();
				
				if( this._keyFrameDragHelper.DraggingKeyFrame != null )
				{
					this._keyFrameDragHelper.DraggingKeyFrame.IsSelected = true;
				}
			}

			_isNeedMouseUp = false;

			this._keyFrameDragHelper.EndMove();
		}

		/// <summary>
		/// Callback for MasterEffectView.PreviewMouseMove
		/// </summary>
		/// <param name="sender">Sender object</param>
		/// <param name="e">Event argument</param>
		private void MasterEffectView_PreviewMouseMove( object sender, MouseEventArgs e )
		{
			// Positions given to the drag helper are relative to the KeyFramePoint element, the
			// same reference used in StartMove.
			var keyframeEllipse = ( sender as FrameworkElement ).FindChildByName( "KeyFramePoint" );
			if ( keyframeEllipse != null )
			{
				this._keyFrameDragHelper.Moving( Mouse.GetPosition( keyframeEllipse ) );
			}
		}

		/// <summary>
		/// Callback for MasterEffectView.PreviewMouseLeftButtonDown
		/// </summary>
		/// <param name="sender">Sender object</param>
		/// <param name="e">Event argument</param>
		private void MasterEffectView_PreviewMouseLeftButtonDown( object sender, MouseButtonEventArgs e )
		{
			// Cleared on every press and set again below only for a plain click on an already
			// selected keyframe.
			_isNeedMouseUp = false;

			// Keyframe management is effect kind of properties.
			TimelineViewModel timelineVM = FindParent<TimelineViewModel>();
			// Keyframe interaction requires the edit tool, keyframing enabled, this item selected
			// with selected content, and a single click on a rectangle named
			// KeyFrameThumbRectangle.
			if (timelineVM != null
				&& timelineVM.SelectedTool == ToolButtonValue.Tool_Edit
				&& this.IsKeyFrameEnable
				&& this.IsSelected
				&& this.IsSelectedContent
				&& e.OriginalSource is System.Windows.Shapes.Rectangle 
				&& ( e.OriginalSource as FrameworkElement ).Name == "KeyFrameThumbRectangle"
				&& e.ClickCount == 1
				)
			{
				var keyframePoint = ( sender as FrameworkElement ).FindChildByName( "KeyFramePoint" );
				var keyframeViewMode = ( e.OriginalSource as FrameworkElement ).DataContext as KeyFramePropertyViewModel;
				if ( keyframePoint != null && keyframeViewMode != null )
				{
					// Ctrl or Shift toggles the clicked keyframe; a plain click on an unselected
					// keyframe makes it the only selection, while a plain click on a selected one
					// keeps the group and defers narrowing to mouse up.
					if ( ( Keyboard.Modifiers & ( ModifierKeys.Control | ModifierKeys.Shift ) ) > 0 )
					{
						keyframeViewMode.IsSelected = !keyframeViewMode.IsSelected;
					}
					else
					{
						if ( !keyframeViewMode.IsSelected )
						{
							this.ResetKeyFrameSelected();
							keyframeViewMode.IsSelected = true;
						}
						else
						{
							_isNeedMouseUp = true;
						}
					}

					// A drag starts only for a selected keyframe and only when the license check
					// for this effect type passes; otherwise the event is marked handled and no
					// drag begins.
					if( keyframeViewMode.IsSelected )
					{
						if(this.EffectType == EffectType.PipEffect)
						{
							// Check for NOT premium
							if(LicenseHelper.GetLimitationValue(LicenseLimitationId.EnableAdvanced_KeyframeEditing) <= 0)
							{
								e.Handled = true;
								return;
							}
						}
						else if(LicenseHelper.GetLimitationValue(LicenseLimitationId.EnableBasic_KeyframeEditing) <= 0)
						{
							e.Handled = true;
							return;
						}

						_keyFrameDragHelper.StartMove( keyframePoint, Mouse.GetPosition( keyframePoint ), keyframeViewMode );
					}
				}
			}

			// A press on the background Grid clears the keyframe selection.
			if ( e.OriginalSource is System.Windows.Controls.Grid )
			{
				this.ResetKeyFrameSelected();
			}
		}

		protected override void OnUnLoaded( Object sender )
		{
			base.OnUnLoaded( sender );

			FrameworkElement effectView = sender as FrameworkElement;
			if ( effectView != null )
			{
				effectView.PreviewMouseLeftButtonDown -= MasterEffectView_PreviewMouseLeftButtonDown;
				effectView.PreviewMouseMove -= MasterEffectView_PreviewMouseMove;
				effectView.PreviewMouseLeftButtonUp -= MasterEffectView_PreviewMouseLeftButtonUp;
				effectView.PreviewMouseRightButtonDown -= MasterEffectView_PreviewMouseRightButtonDown;
			}

			foreach (var keyframe in this.KeyFrames)
			{
				keyframe.PropertyChanged -= keyframe_PropertyChanged;
			}
		}


		/// <summary>
		/// Detaches from the model's keyframe collection before disposing and clearing the view
		/// models, so model changes no longer reach this item afterward.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				( this.DataModel as EffectItem ).KeyFrameSet.KeyFrames.CollectionChanged -= KetFrameProperties_CollectionChanged;

				foreach( KeyFramePropertyViewModel k in this.KeyFrames )
				{
					k.Dispose();
				}

				this.KeyFrames.Clear();
			}

			base.Dispose( disposing );
		}
		#endregion Event handlers

		#region Magnet implements
		/// <summary>
		/// If the point is near magnetable object then return the exact magnetic position, otherwise -1.
		/// </summary>
		/// <param name="pos">pixel positon, </param>
		public long DoGetKeyFrameMagnetPosition(double pos)
		{
			// Returns -1 when magnet snapping is off; requires a TimelineViewModel ancestor.
			if (!this.FindParent<TimelineViewModel>().IsMagnetSelected)
			{
				return -1;
			}

			// some keyframe's magnets are on the timeinformation bar.
			List<IMagneticObject<long>> magnetObjectList = MagnetHelper.GetMagneticObjectsOnTimeBar();

			// other objects on the timeline, except this effect's own keyframes, also have magnets.
			var kfs = MagnetHelper.GetMagneticObjectsOnTimeline();
			// This effect's own keyframes are left out of the target list, so a dragged keyframe
			// cannot snap to itself or to its siblings.
			foreach (var kf in kfs)
			{
				var kfVM = kf as KeyFramePropertyViewModel;
				if (kfVM == null
					|| kfVM.Parent != this)
				{
					magnetObjectList.Add( kf );
				}
			}

			// pos is a pixel offset within the item; adding the item's left edge in pixels at the
			// current zoom gives a timeline pixel position. The chosen target time is returned
			// relative to StartTime: a target at 5000 on an item starting at 2000 returns 3000.
			var left = TimeLineConstant.ConvertTimeToUIWidth( this.FindParent<TimelineViewModel>().Zoom, this.StartTime );
			_magnetPosition = MagnetHelper.SelectMagnetTargets( pos + left, magnetObjectList, out _magnetItems );

			return _magnetPosition - StartTime;
		}

		/// <summary>
		/// If exit magnet. Display Magnetable object for keyframe.
		/// </summary>
		public void DoShowKeyFrameMagnet()
		{
			// Shows indicators only for the targets found by the last DoGetKeyFrameMagnetPosition
			// call, at the stored magnet position.
			if (!this.FindParent<TimelineViewModel>().IsMagnetSelected)
			{
				return;
			}

			if (_magnetItems != null)
            {
				foreach (var item in _magnetItems)
				{
					item.ShowMagnetIndicator( _magnetPosition, TimelineMagnetAction.Normal );
				}
			}

		}

		/// <summary>
		/// Remove Magnetable object for keyframe.
		/// </summary>
		public void DoHideKeyFrameMagnet()
		{
			// Unlike DoShowKeyFrameMagnet, this does not check IsMagnetSelected before hiding the
			// stored targets' indicators.
			if (_magnetItems != null)
			{
                foreach (var item in _magnetItems)
                {
					item.HideMagnetIndicator( TimelineMagnetAction.Normal );
				}
			}
		}
		#endregion Magnet implements

		internal override void SetSelectedContent( VisualItemViewModel selectedContent )
		{
			// The prior state is captured so the keyframe selection is cleared only on a change
			// from selected content to not selected content.
			bool wasSelectedContent = IsSelectedContent;

			base.SetSelectedContent( selectedContent );

			if ( wasSelectedContent
				&& !IsSelectedContent )
			{
				ResetKeyFrameSelected();
			}
		}

		internal override void UnSetSelected()
		{
			// Same transition check as SetSelectedContent, applied when the item is unselected.
			bool wasSelectedContent = IsSelectedContent;

			base.UnSetSelected();

			if ( wasSelectedContent
				&& !IsSelectedContent )
			{
				ResetKeyFrameSelected();
			}
		}
	}
}
