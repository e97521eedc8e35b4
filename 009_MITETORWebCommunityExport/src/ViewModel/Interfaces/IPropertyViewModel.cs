using System.Collections.Generic;
using MITETOR.Utils.Client.Interface;
using MITETOR.WebCommunity.Core.Model.Data;

namespace MITETOR.WebCommunity.Export.ViewModel.Interfaces
{
    /// <summary>
    /// A community's upload options and which of them must be set before uploading.
    /// </summary>
    public interface IPropertyViewModel : IViewModel
    {
        IList<UploadProperty> RequiredProperties { get; set; }
        IDictionary<UploadProperty, string> PropertiesDictionary { get; }
        bool AreAllRequiredPropertiesSet { get; }
    }
}
