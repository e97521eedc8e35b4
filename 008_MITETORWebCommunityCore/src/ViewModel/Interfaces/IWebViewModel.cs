using System;
using System.Windows.Forms;
using MITETOR.Utils.Client.Interface;

namespace MITETOR.WebCommunity.Core.ViewModel.Interfaces
{
    /// <summary>
    /// A web page shown in a window; reports the address and title the browser ended on.
    /// </summary>
    public interface IWebViewModel : IViewModel
    {
        WebBrowser WebBrowser { get; set; }
        string Title { get; }
        Uri WebAddress { get; set; }
        string WebTitle { get; }
        string AccessTokenParameterName { get; }
    }
}
