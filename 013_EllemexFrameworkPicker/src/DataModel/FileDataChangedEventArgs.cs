/*
 * Carries the reason, key and new IFile for a change to file data; all three are set once in the
 * constructor and are read-only afterwards.
 */
using System;

namespace Ellemex.Framework.Picker.DataModel
{
    public class FileDataChangedEventArgs : EventArgs
    {
        /// <summary>
        /// No argument is checked here, so key and newObject may be null.
        /// </summary>
        public FileDataChangedEventArgs(FileDataChangedReason reason, string key, IFile newObject)
        {
            this.Reason = reason;
            this.Key = key;
            this.NewObject = newObject;
        }

        public FileDataChangedReason Reason
        {
            get;
            private set;
        }

        public string Key
        {
            get;
            private set;
        }

        public IFile NewObject
        {
            get;
            private set;
        }
    }
}
