using System;
using System.Threading;
using System.Windows.Media;

namespace Ellemex.Framework.Picker.DataModel
{
	/// <summary>
	/// This class represents a file in the file
	/// system and contains no data apart from the
	/// <see cref="DataModel.File.DisplayName"/> and the
	/// <see cref="DataModel.File.Uri"/>.
	/// </summary>
	/// <remarks>
	/// Users can cast this file to <see cref="DataModel.FileSystemFolderData"/>,
	/// which contains some valuable data and functionality.
	/// </remarks>
	/// <seealso cref="DataModel.FileSystemFolderData"/>
	public class FileSystemFileData : IFile, IDisposable
	{
		/// <summary>
		/// Constructs FileSystemFileData instance.
		/// </summary>
		/// <param name="displayName">Name of the file, that will be shown in the
		/// taskbar or some other UI place.</param>
		/// <param name="uri">The physical URI to the file or a virtual URI for a special
		/// folder or other virtual objects.</param>
		internal FileSystemFileData(string displayName, Uri uri)
			: this(displayName)
		{
			// The protected constructor leaves Uri null, so derived classes must set it
			// themselves.
			Uri = uri;
		}

		/// <summary>
		/// Constructs FileSystemFileData instance.
		/// </summary>
		/// <param name="displayName">Name of the file, that will be shown in the
		/// taskbar or some other UI place.</param>
		protected FileSystemFileData(string displayName)
		{
			this.displayName = displayName;
		}

		/// <summary>
		/// Disposes all unmanaged resources.
		/// </summary>
		/// <param name="disposing"></param>
		/// <remarks>
		/// The inherited classes should ensure all unmanaged resources
		/// are freed by the system in this overriden function.
		/// </remarks>
		protected virtual void Dispose(bool disposing)
		{}

		#region IDisposable Members

		public void Dispose()
		{
			Dispose(true);
			// After an explicit Dispose the finalizer is suppressed, so Dispose(false) never runs
			// a second time.
			GC.SuppressFinalize(this);
		}

		~FileSystemFileData()
		{
			Dispose(false);
		}

		#endregion

		#region Public properties

		/// <summary>
		/// Gets the name for this instance of file or folder.
		/// </summary>
		/// <remarks>
		/// The display name is obtained for the file or folder:
		/// it is a displayed name respecting the current OS culture
		/// and shell settings.
		/// </remarks>
		public string DisplayName
		{
            get { return this.displayName; }
		}

		/// <summary>
		/// Gets a value indicating the URI to this item.
		/// </summary>
		/// <remarks>
		/// Important! This is not an URI to the object as
		/// it is represented by the system, rather, an URI 
		/// to it as it accounted in application.
		/// </remarks>
		public Uri Uri
		{
			get;
			protected set;
		}

		/// <summary>
		/// To just comply with the interface IFile
		/// </summary>
		public virtual bool IsFolder
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Gets or sets the unique key for this item.
		/// </summary>
		/// <value>The unique key; the display name if no key is set.</value>
		public string Key
		{
			// Falls back to the display name when no key was set, e.g. "a.txt" has key "a.txt".
			get { return key ?? displayName; }
			protected set { key = value; }
		}

		#endregion

		public ImageSource SmallIcon
		{
			get;
			set;
		}

		public ImageSource SmallIconOpen
		{
			get;
			set;
		}

		private string key;
		private string displayName;

		#region IApartmentThreadRequired Members

		public ApartmentState WorkApartmentState
		{
			get 
			{
				// The populating thread is created in this apartment, so Populate runs on an STA
				// thread.
				return ApartmentState.STA; 
			}
		}

		#endregion

		#region IFile Members

		public virtual void Populate(PopulateCallback callback)
		{
			// A file has no children. The callback is never invoked.
			System.Diagnostics.Trace.Fail("Trying to populate a file!");
		}

		#endregion
	}
}
