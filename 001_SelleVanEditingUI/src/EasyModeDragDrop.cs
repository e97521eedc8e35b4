using System.Windows;
using SelleVan.Common;
using SelleVan.Movie.Interface;

namespace SelleVan.EditingUI
{
	/// <summary>
	///  The <see cref="EasyModeDragDrop"/> class implements the general dragdrop behavior of the easy mode.
	/// </summary>
	public class EasyModeDragDrop : IDragDropHandler
	{
		/// <summary>
		/// Created lazily per drag and reused for every later event of that drag until a leave or
		/// drop clears it.
		/// </summary>
		IDragDrop _dragDrop = null;
		private EasyModeViewModel _easyModeVM;
		private FrameworkElement _easyModeUI;
		private DragEventArgs _dragEventArgs;

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="easyModeUI">The Easy Mode UI</param>
		/// <param name="easyModeVM">The Easy Mode View Model</param>
		public EasyModeDragDrop(FrameworkElement easyModeUI, EasyModeViewModel easyModeVM)
        {
			_easyModeUI = easyModeUI;
			_easyModeVM = easyModeVM;
        }

		/// <summary>
		/// Gets of sests an <see cref="IDragDrop"/>.
		/// </summary>
		private IDragDrop DragDrop
        {
			get
			{
				if (_dragDrop == null)
				{
					// The factory receives the event args stored at the time of first access, so
					// each handler must store its args before reading this property.
					_dragDrop = DragDropFactory.Create(_dragEventArgs,_easyModeUI, _easyModeVM, MovieMode.EasyMode);
				}

				return _dragDrop;
			}
			set
			{
				_dragDrop = value;
			}
		}

		/// <summary>
		/// <see cref="IDragDrop.OnCancelDragLeave"/>
		/// </summary>
		public void OnCancelDragLeave(DragEventArgs e)
        {
			// Only stores the args; the current handler is kept, so a following drag event keeps
			// using it.
			_dragEventArgs = e;
        }


		/// <summary>
		/// <see cref="IDragDrop.OnDragEnter"/>
		/// </summary>
		public void OnDragEnter(object sender, DragEventArgs e)
		{
			// Stored first because the getter passes these args to the factory when it creates the
			// handler.
			_dragEventArgs = e;

			if (DragDrop != null)
			{
				DragDrop.OnDragEnter(e);
			}

			return;
		}

		/// <summary>
		/// <see cref="IDragDrop.OnDragLeave"/>
		/// </summary>
		public void OnDragLeave(object sender, DragEventArgs e)
		{
			if (DragDrop != null)
			{
				DragDrop.OnDragLeave(e);
			}

			_dragEventArgs = null;

			// Discarding the handler makes the next drag build a new one from that drag's own
			// args.
			DragDrop = null;
		}

		/// <summary>
		/// <see cref="IDragDrop.OnDragOver"/>
		/// </summary>
		public void OnDragOver(object sender, DragEventArgs e)
		{
			_dragEventArgs = e;

			if (DragDrop != null)
			{
				DragDrop.OnDragOver(e);
			}
		}

		
		/// <summary>
		/// <see cref="IDragDrop.OnDrop"/>
		/// </summary>
		public void OnDrop(object sender, DragEventArgs e)
		{
			_dragEventArgs = e;

			if (DragDrop != null)
			{
				DragDrop.OnDrop(e);

				// Cleared after the drop so a later drag does not reuse this drag's handler.
				DragDrop = null;
			}
			_dragEventArgs = null;
		}
	}
}
