/*
 * Drives the editing page, whose UI is a managed editing view placed into ControlHostElement
 * rather than a native page. Entering the page loads title info from AMC and builds the view. The
 * Loaded that follows subscribes to undo/redo and movie-loaded events, starts the movie load and,
 * once the dispatcher is idle, reports load status 1. Leaving the page pauses, cancels file
 * adding, closes modeless dialogs and unloads the view. Unloaded drops the subscriptions and
 * reports status 0. Save, SaveAs, Export and Next first write the edits back through SyncToTitle.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

using SelleVan.Common;
using SelleVan.Editing.Interface;
using SelleVan.Editing;
using SelleVan.EditingUI;
using SelleVan.AssetsManager;
using SelleVan.NVResources;
using SelleVan.Utilities.UndoRedo;

using System;
using System.Windows.Media.Animation;
using System.Threading;

namespace SelleVan
{
	public partial class PageEditing : UserControl, IToolBarHelper
	{
		/// <summary>
		/// Armed by OnSwitchPage on entering or leaving the page and consumed by the next Loaded or
		/// Unloaded, so the event subscriptions are added and removed once per switch.
		/// </summary>
		private bool isLoad = false;
		public PageId PageId
		{
			get
			{
				return PageId.EditingPage;
			}
		}
		
		public PageEditing()
		{
			// Runs before InitializeComponent, so effects, the memory setting and the background
			// media library start are in place before the XAML is built.
			this.Preload();
			this.InitializeComponent();
			AppSolution.GetEvent<NotifySwitchPageEvent>().Subscribe(this.OnSwitchPage);
		}

		private void OnSwitchPage(NotifySwitchPageEventArgs args)
		{
			if (args.NewPage == (int)PageId.EditingPage)
			{
				this.isLoad = true;
				Mouse.SetCursor(Cursors.Wait);

				TitleLoadInfo info = AMCMethods.ExpressFunc.GetTitleInfo();
				EditingSolution.Manager.Loader.PreLoad(info);
				this.LoadEditUI();
			}
			else if (args.OldPage == (int)PageId.EditingPage)
			{
				this.isLoad = true;
				SingletonObject<EditingMethods>.Instance.Pause();
				// Only a running file import is cancelled; the check skips CancelAsync when
				// nothing is being added.
				if(MediaAssetManager.Instant.IsAddingFiles())
				{
					MediaAssetManager.Instant.CancelAsync();
				}
				AppSolution.GetEvent<NotifyCloseModelessDialogEvent>().Publish(EventArgs.Empty);
				this.UnloadEditUI();
			}
		}

		private void UserControl_Loaded(object sender, RoutedEventArgs e)
		{
			if (this.isLoad)
			{
				this.isLoad = false;
				
				EditingSolution.GetEvent<UndoRedoChangedEvent>().Subscribe(this.OnUndoRedoChanged);
				EditingSolution.GetEvent<EditingLoadedEvent>().Subscribe(this.OnMovieLoaded);
				EditingViewSolution.Manager.StartMovieLoad();

				// ContextIdle is below input and render priority, so load status 1 is reported and
				// the wait cursor replaced only after pending layout and rendering work has been
				// processed.
				Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.ContextIdle, new Action(() =>
				{
					AMCMethods.CommandHandler(AMCCommandId.ctLoadStatusChanged, new IntPtr(1), IntPtr.Zero);
					Mouse.SetCursor(Cursors.Arrow);
				}));
			}
		}

		private void UserControl_Unloaded(object sender, RoutedEventArgs e)
		{
			if(this.isLoad)
			{
				this.isLoad = false;

				EditingSolution.GetEvent<UndoRedoChangedEvent>().Unsubscribe(this.OnUndoRedoChanged);
				EditingSolution.GetEvent<EditingLoadedEvent>().Unsubscribe(this.OnMovieLoaded);
			}

			// Queued on every Unloaded, even when isLoad was not set, so status 0 is reported
			// whether or not the subscriptions were removed.
			Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.ContextIdle, new Action(() =>
			{
				AMCMethods.CommandHandler(AMCCommandId.ctLoadStatusChanged, new IntPtr(0), IntPtr.Zero);
			}));
		}

		public void GetButtonDefaultStatus(ToolBarButtonId buttonId, out bool isShow, out bool isEnable)
		{
			switch (buttonId)
			{
				case ToolBarButtonId.Undo:
				case ToolBarButtonId.Redo:
				case ToolBarButtonId.Save:
				case ToolBarButtonId.Export:
					{
						isShow = true;
						isEnable = false;
						break;
					}
				case ToolBarButtonId.SaveAs:
					{
						isShow = true;
						isEnable = true;
						break;
					}
				case ToolBarButtonId.Next:
					{
						isShow = true;
						isEnable = true;
						break;
					}
				default:
					{
						isShow = false;
						isEnable = false;
						break;
					}
			}
		}

		public void DoButtonClick(ToolBarButtonId buttonId)
		{
			switch (buttonId)
			{
				case ToolBarButtonId.Export:
					{
						// Writes the current edits into the title first, so the AMC command acts
						// on up-to-date title data.
						this.SyncToTitle();
						AMCMethods.CommandHandler(AMCCommandId.ctExportRequest, IntPtr.Zero, IntPtr.Zero);
						break;
					}
				case ToolBarButtonId.Save:
					{
						this.SyncToTitle();
						if (AMCMethods.CommandHandler(AMCCommandId.ctDefaultCommand, IntPtr.Zero, IntPtr.Zero))
						{							
							// After a successful save the Save button stays visible and is enabled
							// only while the movie is non-empty and IsChanged(false) still reports
							// changes.
							PageToolBar.UpdateToolBarButton(ToolBarButtonId.Save, true, (!SingletonObject<EditingMethods>.Instance.IsEmpty) && SingletonObject<EditingMethods>.Instance.IsChanged(false));
						}
						break;
					}
				case ToolBarButtonId.SaveAs:
					{
						this.SyncToTitle();
						if (AMCMethods.CommandHandler(AMCCommandId.ctDefaultCommand2, IntPtr.Zero, IntPtr.Zero))
						{
							PageToolBar.UpdateToolBarButton(ToolBarButtonId.Save, true, (!SingletonObject<EditingMethods>.Instance.IsEmpty) && SingletonObject<EditingMethods>.Instance.IsChanged(false));
						}
						break;
					}
				case ToolBarButtonId.Undo:
					{
						// With no current view or history there is nothing to undo, so the click
						// is ignored.
						if (EditingViewSolution.Current == null || EditingViewSolution.Current.History == null)
						{
							return;
						}
						EditingViewSolution.Current.History.Undo();
						break;
					}
				case ToolBarButtonId.Redo:
					{
						if (EditingViewSolution.Current == null || EditingViewSolution.Current.History == null)
						{
							return;
						}
						EditingViewSolution.Current.History.Redo();
						break;
					}
				case ToolBarButtonId.Next:
					{
						// An empty movie only produces an information dialog; the sync and the
						// page change still follow.
						if (SingletonObject<EditingMethods>.Instance.IsEmpty)
						{
							AMCMethods.DialogHandler(AMCDialogId.msgInformation, IntPtr.Zero, IntPtr.Zero);
						}
						this.SyncToTitle();
						MainWindow.NextPage();
						break;
					}
			}
		}

		private void OnMovieLoaded(EditingLoadedEventArgs args)
		{
			this.OnUndoRedoChanged(EventArgs.Empty);
		}

		public void OnUndoRedoChanged(EventArgs args)
		{
		    EditingViewSolution.EditViewModel.CheckTimelineSetting();

		    // Without a view or history all four buttons stay shown but disabled. Otherwise Undo
		    // and Redo follow CanUndo and CanRedo, Save needs a non-empty changed movie, and
		    // Export only a non-empty one.
		    if (EditingViewSolution.Current == null || EditingViewSolution.Current.History == null)
			{
				PageToolBar.UpdateToolBarButton(ToolBarButtonId.Undo, true, false);
				PageToolBar.UpdateToolBarButton(ToolBarButtonId.Redo, true, false);
				PageToolBar.UpdateToolBarButton(ToolBarButtonId.Save, true, false);
				PageToolBar.UpdateToolBarButton(ToolBarButtonId.Export, true, false);
				return;
			}
			PageToolBar.UpdateToolBarButton(ToolBarButtonId.Undo, true, EditingViewSolution.Current.History.CanUndo);
			PageToolBar.UpdateToolBarButton(ToolBarButtonId.Redo, true, EditingViewSolution.Current.History.CanRedo);
			PageToolBar.UpdateToolBarButton(ToolBarButtonId.Save, true, (!SingletonObject<EditingMethods>.Instance.IsEmpty) && SingletonObject<EditingMethods>.Instance.IsChanged(false));
			PageToolBar.UpdateToolBarButton(ToolBarButtonId.Export, true, !SingletonObject<EditingMethods>.Instance.IsEmpty);
		}

		public void SyncToTitle()
		{
			// Modeless dialogs are closed before saving. The title is then written into a fresh
			// TitleLoadInfo and handed to AMC with false as the second argument.
			AppSolution.GetEvent<NotifyCloseModelessDialogEvent>().Publish(EventArgs.Empty);

			TitleLoadInfo info = new TitleLoadInfo();
			EditingSolution.Manager.Saver.SaveTitle(EditingSolution.Manager.CurrentTitleId, ref info);
			AMCMethods.ExpressFunc.SetTitleInfo(info, false);
		}

		private void Preload()
		{
			EditingSolution.Manager.InitEffect();
			AppSolution.SetRemainMemory(EditingSolution.Configuration.Editing.NEEOOPRemainMemory);
				
			// prepare media libary
			ThreadPool.QueueUserWorkItem(delegate(object obj)
			{
				string str = Strings.Unknown;
				CategoryManager.Instance.Initialize();
			});
		}

		private void LoadEditUI()
		{
			NVTrace.TraceOutput("Enter Editing Page.");
			EditingViewSolution.Manager.LoadEditingView(this.ControlHostElement);
		}

		private void UnloadEditUI()
		{			
			EditingViewSolution.PreivewView.MainPlayback.Pause();
			EditingViewSolution.Manager.UnloadEditingView();
			NVTrace.TraceOutput("Exit Editing Page.");
		}
	}
}
