using System;
using System.Windows.Threading;
using SelleVan.Common;

namespace SelleVan.Editing {
	public class MediaLibraryActionEvent : CompositeWpfEvent<MediaLibraryActionEventArgs> {
		public MediaLibraryActionEvent() {

		}
	}

	/// <summary>
	/// Action is fixed at construction, while Parameter stays settable by any receiver of the
	/// event.
	/// </summary>
	public class MediaLibraryActionEventArgs : EventArgs {
		private MediaLibraryAction _mediaLibraryAction;

		/// <summary>
		/// Gets the media library action.
		/// </summary>
		/// <value>The media library action.</value>
		public MediaLibraryAction MediaLibraryAction
		{
			get { return _mediaLibraryAction; }
			private set { _mediaLibraryAction = value; }
		}

		/// <summary>
		/// Gets or sets the parameter.
		/// </summary>
		/// <value>The parameter.</value>
		public object Parameter { get; set; }

		/// <summary>
		/// Initializes a new instance of the <see cref="MediaLibraryActionEventArgs"/> class.
		/// </summary>
		/// <param name="action">The action.</param>
		public MediaLibraryActionEventArgs(MediaLibraryAction action) {
			_mediaLibraryAction = action;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="MediaLibraryActionEventArgs"/> class.
		/// </summary>
		/// <param name="action">The action.</param>
		/// <param name="parameter">The parameter.</param>
		public MediaLibraryActionEventArgs(MediaLibraryAction action, object parameter) {
			_mediaLibraryAction = action;
			this.Parameter = parameter;
		}
	}
}
