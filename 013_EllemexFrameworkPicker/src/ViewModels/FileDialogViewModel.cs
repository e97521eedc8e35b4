using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using Ellemex.Framework.Picker.DataLibrary;
using Ellemex.Framework.Picker.DataModel;

namespace Ellemex.Framework.Picker.ViewModels
{
	#region Helper classes and types

	/// <summary>
	/// Describes one file-system item as a tree node. If the item is null, a warning is traced and
	/// the node keeps null name, null URI and no attributes.
	/// </summary>
	internal class FileItemNodeInfo : Framework.Toolkit.TreeProvider.INodeInfo
	{
		public FileItemNodeInfo(FileItemDataModel item)
		{
			if (item == null)
			{
				System.Diagnostics.Trace.TraceWarning("FileItemNodeInfo: invalid FileItemDataModel is passed");
				return;
			}

			_name = item.DisplayName;
			_uri = item.Uri;
			_attrib = 0;

			// Only folder items carry a PIDL. A file node has no PIDL, so its SpecialPlace is
			// always None.
			FolderItemDataModel folderItem = item as FolderItemDataModel;
			if (folderItem != null)
				_pidl = folderItem.PIDL;

			// Check if it is NULL... This happens
			// when this item is "My computer"

			if (_uri == null)
				return;

			// Attempt to transform the URI to the short form
			// if it is a local path

			string path = _uri.LocalPath;
			if (path == null)
				return;

			// Lowercasing both this path and each drive's root lets them be compared without
			// regard to case, e.g. "C:\" and "c:\" match.
			path = path.ToLower();

			// Safely get attributes

			try
			{
				// FileNotFound, DirectoryNotFound and PathTooLong derive from IOException. Their
				// catch clauses must stay above the IOException catch, which treats any remaining
				// IO failure as a possible drive.
				FileAttributes fileAttributes = File.GetAttributes(path);

				// This is a file, so convert the attributes
				// to the file's format
				if ((fileAttributes & FileAttributes.Archive) != 0)
					_attrib |= Framework.Toolkit.TreeProvider.NodeAttributes.Archive;

				if ((fileAttributes & FileAttributes.Compressed) != 0)
					_attrib |= Framework.Toolkit.TreeProvider.NodeAttributes.Compressed;

				if ((fileAttributes & FileAttributes.Encrypted) != 0)
					_attrib |= Framework.Toolkit.TreeProvider.NodeAttributes.Encrypted;

				if ((fileAttributes & FileAttributes.Hidden) != 0)
					_attrib |= Framework.Toolkit.TreeProvider.NodeAttributes.Hidden;

				if ((fileAttributes & FileAttributes.ReadOnly) != 0)
					_attrib |= Framework.Toolkit.TreeProvider.NodeAttributes.ReadOnly;

				if ((fileAttributes & FileAttributes.System) != 0)
					_attrib |= Framework.Toolkit.TreeProvider.NodeAttributes.System;

				if ((fileAttributes & FileAttributes.Directory) != 0)
					_attrib |= Framework.Toolkit.TreeProvider.NodeAttributes.Folder;

				// Now try to cast this to the drive
				var driveInfo = new System.IO.DriveInfo(path);
				var rootDir = driveInfo.RootDirectory;

				// Only a path that equals its drive's root gets drive flags. A folder such as
				// "c:\docs" keeps only its file attributes.
				if (rootDir != null)
				{
					string rootDirFullName = rootDir.FullName.ToLower();
					if (rootDirFullName == path)
						// so it is a disk
						GrabDriveInfoAttribs(driveInfo);
				}
			}
			catch (ArgumentException x)
			{
				Trace.TraceWarning(x.ToString());
			}
			catch (PathTooLongException x)
			{
				Trace.TraceWarning(x.ToString());
			}
			catch (NotSupportedException x)
			{
				Trace.TraceWarning(x.ToString());
			}
			catch (FileNotFoundException x)
			{
				Trace.TraceWarning(x.ToString());
			}
			catch (DirectoryNotFoundException x)
			{
				Trace.TraceWarning(x.ToString());
			}
			catch (UnauthorizedAccessException x)
			{
				Trace.TraceWarning(x.ToString());
			}
			catch (IOException)
			{

				// Maybe this is a drive?

				foreach (var drive in DriveInfo.GetDrives())
				{
					var rootDir = drive.RootDirectory;

					if (rootDir != null)
					{
						string rootDirFullName = rootDir.FullName.ToLower();
						if (rootDirFullName == path)
						{
							// so it is a disk
							GrabDriveInfoAttribs(drive);
							break;
						}
					}
				}
			}
		}

		private void GrabDriveInfoAttribs(DriveInfo drive)
		{
			// A drive is neither hidden nor system
			if ((_attrib & Framework.Toolkit.TreeProvider.NodeAttributes.Hidden) != 0)
				_attrib ^= Framework.Toolkit.TreeProvider.NodeAttributes.Hidden;
			if ((_attrib & Framework.Toolkit.TreeProvider.NodeAttributes.System) != 0)
				_attrib ^= Framework.Toolkit.TreeProvider.NodeAttributes.System;

			_attrib |= Framework.Toolkit.TreeProvider.NodeAttributes.Disk;

			if (drive.DriveType == DriveType.Network)
				_attrib |= Framework.Toolkit.TreeProvider.NodeAttributes.Network;

			if (drive.DriveType == DriveType.CDRom)
				_attrib |= Framework.Toolkit.TreeProvider.NodeAttributes.CDROM;
		}

		#region INodeInfo Members

		public string Name
		{
			get { return _name; }
		}

		public Uri Uri
		{
			get { return _uri; }
		}

		public Framework.Toolkit.TreeProvider.SpecialPlace SpecialPlace
		{
			get
			{
				// Computed on every read by a linear scan of the known shell locations.
				return SpecialPlaceByPIDL(_pidl);
			}
		}

		public Framework.Toolkit.TreeProvider.NodeAttributes Attrib
		{
			get { return _attrib; }
		}

		public System.Drawing.Icon Icon
		{
			get { return null; }
		}

		private static Framework.Toolkit.TreeProvider.SpecialPlace SpecialPlaceByPIDL(ItemIdentifierCollection pidl)
		{
			// If not specified
			if (pidl == null)
				return Framework.Toolkit.TreeProvider.SpecialPlace.None;

			// Safely get string representation
			try
			{
				string dummy = pidl.Path;

				// Keys are matched with Equals, one by one. Returns None when no known location
				// matches.
				foreach (var specialPidl in _SpecialPlaces.Keys)
				{
					string dummyKey = specialPidl.Path;
					if (specialPidl != null && specialPidl.Equals(pidl))
						return _SpecialPlaces[specialPidl];
				}

				// Getting here is bad:
				// it should have been throwed up
				throw new KeyNotFoundException();
			}
			catch (KeyNotFoundException)
			{
				return Framework.Toolkit.TreeProvider.SpecialPlace.None;
			}
		}

		#endregion

		#region Data Members and Static Constructor

		private static Dictionary<ItemIdentifierCollection, Framework.Toolkit.TreeProvider.SpecialPlace>
			_SpecialPlaces = new Dictionary<ItemIdentifierCollection, Framework.Toolkit.TreeProvider.SpecialPlace>();

		private static ItemIdentifierCollection PIDLFromCSIDL(NativeMethods.CSIDL csidl)
		{
			IntPtr ptr = IntPtr.Zero;

			// use the shell's standard call
			if (NativeMethods.SHGetSpecialFolderLocation(IntPtr.Zero, csidl, out ptr) != 0)
			{
				// The drive may be temporarily unavailable.
				if (NativeMethods.SHGetSpecialFolderLocation(IntPtr.Zero, csidl, out ptr) != 0)
				{
					// The drive may be temporarily unavailable.
					return null;
				}
			}

			return new ItemIdentifierCollection(ptr);
		}

		static FileItemNodeInfo()
		{
			// A location whose PIDL cannot be obtained is left out of the map, so nodes at that
			// place report None.
			Dictionary<NativeMethods.CSIDL, Framework.Toolkit.TreeProvider.SpecialPlace> 
				placesByCsidl = new Dictionary<NativeMethods.CSIDL,Framework.Toolkit.TreeProvider.SpecialPlace>
				{
					{ NativeMethods.CSIDL.APPDATA, Framework.Toolkit.TreeProvider.SpecialPlace.AppData },
					{ NativeMethods.CSIDL.DESKTOP, Framework.Toolkit.TreeProvider.SpecialPlace.Desktop },
					{ NativeMethods.CSIDL.DRIVES, Framework.Toolkit.TreeProvider.SpecialPlace.Drives },
					{ NativeMethods.CSIDL.PERSONAL, Framework.Toolkit.TreeProvider.SpecialPlace.Personal },
					{ NativeMethods.CSIDL.MYMUSIC, Framework.Toolkit.TreeProvider.SpecialPlace.MyMusic },
					{ NativeMethods.CSIDL.MYPICTURES, Framework.Toolkit.TreeProvider.SpecialPlace.MyPictures },
					{ NativeMethods.CSIDL.MYVIDEO, Framework.Toolkit.TreeProvider.SpecialPlace.MyVideo },
					{ NativeMethods.CSIDL.NETHOOD, Framework.Toolkit.TreeProvider.SpecialPlace.NetHood },
					{ NativeMethods.CSIDL.NETWORK, Framework.Toolkit.TreeProvider.SpecialPlace.Network },
				};

			foreach (var kvp in placesByCsidl)
			{
				var tryPidl = PIDLFromCSIDL(kvp.Key);
				if (tryPidl != null)
					_SpecialPlaces.Add(tryPidl, kvp.Value);
			}
		}

		private Ellemex.Framework.Picker.DataModel.ItemIdentifierCollection _pidl;
		private string _name;
		private Uri _uri;
		private Framework.Toolkit.TreeProvider.NodeAttributes _attrib;

		#endregion
	}

	#endregion

    public class NotifyPropertyChangedImpl : INotifyPropertyChanged
    {
        // Raised when a property on this object has a new value.
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Subclasses call this to notify bindings. Nothing is raised when there are no
        /// subscribers.
        /// </summary>
        protected void ReportPropertyChanged(string propertyName)
        {
            ReportPropertyChanged(new PropertyChangedEventArgs(propertyName));
        }

        protected void ReportPropertyChanged(PropertyChangedEventArgs e)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, e);
        }
    }
	
	/// <summary>
	/// Wraps a data model for binding. A null data model is rejected and rethrown after the
	/// assertion.
	/// </summary>
	public class FileItemViewModel: NotifyPropertyChangedImpl
	{
		internal FileItemViewModel(FileItemDataModel dataModel, FolderItemViewModel parentItem)
		{
			try
			{
				if (dataModel == null)
					throw new ArgumentNullException("dataModel");

				// Save data model
				this.DataModel = dataModel;

				Parent = parentItem;

				// Files show their name without the extension, e.g. "report.txt" becomes "report".
				// Folders keep the full name, e.g. "v1.2" stays "v1.2".
				if (dataModel.IsFolder)
					DisplayName = this.DataModel.DisplayName;
				else
					DisplayName = Path.GetFileNameWithoutExtension(
						this.DataModel.DisplayName);

				//
				// Kind of hack... we use this
				// object as an abstract and know
				// the real model will notify
				// even if somebody manipulates
				// with it...
				//
				this.DataModel.PropertyChanged += new PropertyChangedEventHandler(DataModel_PropertyChanged);
			}
			catch (Exception x)
			{
				x.Assert();
				throw;
			}
		}

		#region Public properties.

		public DataModel.FileItemDataModel DataModel
		{
			get;
			protected set;
		}

		public bool IsValid
		{
			get { return DataModel != null; }
		}

		/// <summary>
		/// The parent item view model object or NULL if this is a root object.
		/// </summary>
		public FolderItemViewModel Parent
		{
			get;
			protected set;
		}

		/// <summary>
		/// Gets or sets the display name of this file or folder.
		/// </summary>
		public string DisplayName
		{
			get;
			set;
		}

		/// <summary>
		/// Gets the filename extension.
		/// </summary>
		/// <remarks>
		/// Raises runtime assertion
		/// if <see cref="IsFolder"/> is <code>True</code>.</remarks>
		public string Extension
		{
			get
			{
				Trace.Assert(!IsFolder);
				// Only the last extension is returned, e.g. "a.tar.gz" gives ".gz".
				return Path.GetExtension(DataModel != null ? DataModel.DisplayName : String.Empty);
			}
		}

		/// <summary>
		/// Gets the URI.
		/// </summary>
		/// <remarks>
		/// This property is the key in application, unless
		/// it is NULL that is called an invalid object.
		/// </remarks>
		public Uri Uri
		{
			get
			{
				return DataModel != null ? DataModel.Uri : null;
			}
		}

		public bool IsFolder
		{
			get
			{
				return DataModel != null && DataModel.IsFolder;
			}
		}

		/// <summary>
		/// Gets the small icons for the file based on this
		/// <see cref="IsFolder"/> property value.
		/// </summary>
		public System.Windows.Media.ImageSource SmallIcon
		{
			get
			{
                // A folder item must be a FolderItemViewModel. Otherwise this cast throws when the
                // icon is read.
                return DataModel != null ? (IsFolder && ((FolderItemViewModel)this).IsOpen) ?
                    DataModel.SmallIconOpen :
					DataModel.SmallIcon : null;
			}
		}

		#endregion

        private void DataModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// A change is forwarded only when this class has a property of the same name. Other
			// data-model changes are dropped.
			if (TypeDescriptor.GetProperties(this).Find(e.PropertyName, false) != null)
			    ReportPropertyChanged(e);
		}

		public override string ToString()
		{
			return DisplayName;
		}
	}
}
