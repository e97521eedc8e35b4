/*
 * Wraps an IFile as a bindable data model whose key, name, URI, folder flag and icons are
 * read-only pass-throughs. Create is the factory: it returns a FolderItemDataModel when the data
 * is a folder and a plain FileItemDataModel otherwise. Callers therefore get the right subtype
 * from a single IFile.
 */
using System;
using System.ComponentModel;
using System.Windows.Media;

using Ellemex.Framework.Picker.ViewModels;
using Ellemex.Framework.Picker.DataLibrary;

namespace Ellemex.Framework.Picker.DataModel
{
    public class FileItemDataModel : DataModelBase
    {
        private readonly IFile fileData;

        // Protected constructor, so only FolderItemDataModel and ourselves can use us!
        protected FileItemDataModel(IFile fileData)
        {
            // Rejecting null here means the pass-through getters below never dereference a null
            // IFile.
            if (fileData == null)
                throw new ArgumentNullException("fileData");

            this.fileData = fileData;
        }

        protected static FileItemDataModel Create(IFile fileData)
        {
            // Checked before IsFolder is read below, so a null gives ArgumentNullException rather
            // than a NullReferenceException.
            if (fileData == null)
                throw new ArgumentNullException("fileData");

            if (fileData.IsFolder)
                return new FolderItemDataModel(fileData);
            return new FileItemDataModel(fileData);
        }

        /// <summary>
        /// For example, a folder named "Docs" gives "Docs &lt;FolderItemDataModel&gt;", because
        /// GetType reports the runtime subtype.
        /// </summary>
        public override string ToString()
        {
            return DisplayName + " <" + this.GetType().Name + ">";
        }

        #region Properties
        /// <summary>
        /// Each getter reads the wrapped IFile on every access; nothing is cached, and no
        /// PropertyChanged is raised for these.
        /// </summary>
        public string Key
        {
            get { return fileData.Key; }
        }

        public string DisplayName
        {
            get { return fileData.DisplayName; }
        }

        public Uri Uri
        {
            get { return fileData.Uri; }
        }

        public bool IsFolder
        {
            get { return fileData.IsFolder; }
        }

        public ImageSource SmallIcon
        {
            get { return fileData.SmallIcon; }
        }

        public ImageSource SmallIconOpen
        {
            get { return fileData.SmallIconOpen; }
        }

        public IFile Data
        {
            get { return fileData; }
        }
        #endregion
    }
}
