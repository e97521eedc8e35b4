using System;
using System.Collections.Generic;

namespace Ellemex.Framework.Picker.DataModel
{
    /// <summary>
    /// Receives one batch of the children a folder lists.
    /// </summary>
    public delegate void PopulateCallback(IEnumerable<IFile> files);
}
