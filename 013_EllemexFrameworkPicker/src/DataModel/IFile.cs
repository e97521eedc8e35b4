using System;
using System.Threading;
using System.Windows.Media;

namespace Ellemex.Framework.Picker.DataModel
{
    /// <summary>
    /// A file or folder the picker shows. A folder lists its children through Populate, on a thread
    /// of the apartment WorkApartmentState names.
    /// </summary>
    public interface IFile
    {
        string Key { get; }

        string DisplayName { get; }

        Uri Uri { get; }

        bool IsFolder { get; }

        ImageSource SmallIcon { get; }

        ImageSource SmallIconOpen { get; }

        ApartmentState WorkApartmentState { get; }

        /// <summary>
        /// Hands the children to callback, in one or more batches.
        /// </summary>
        void Populate(PopulateCallback callback);
    }
}
