/*
 * Holds a title, an address and a hosted Windows Forms web browser, and keeps the browser's URL in
 * step with the stored address. Once a browser is attached and has a document, WebAddress and
 * WebTitle report the page actually shown rather than the stored values.
 */
using MITETOR.WebCommunity.Core.ViewModel.Interfaces;
using System;
using System.Windows.Forms;
using MITETOR.Utils.Client.Abstract;

namespace MITETOR.WebCommunity.Core.ViewModel
{
    public class WebViewModel : ViewModelBase, IWebViewModel
    {
        private WebBrowser _webBrowser;
        private Uri _webAddress;
        private bool PreventBlankTarget { get; set; }

        public WebViewModel(string title, Uri webAddress, string accessTokenParameterName, bool preventBlankTarget = false) 
        {
            // WebBrowser is still null at this point, so the setter only stores the address.
            WebAddress = webAddress;
            Title = title;
            AccessTokenParameterName = accessTokenParameterName;
            PreventBlankTarget = preventBlankTarget;
        }

        public WebBrowser WebBrowser 
        { 
            get 
            { 
                return _webBrowser;
            }
            set
            {
                _webBrowser = value;
                // Assigning a browser immediately navigates it to the stored address.
                _webBrowser.Url = _webAddress;
            }
        }
        public string Title { get; protected set; }
        public Uri WebAddress
        {
            get
            {
                // After navigation this is the document's current URL, which can differ from the
                // last address assigned.
                if(WebBrowser != null && WebBrowser.Document != null)
                    return WebBrowser.Document.Url;
                return _webAddress;
            }
            set
            {
                _webAddress = value;
                if(WebBrowser != null)
                {
                    WebBrowser.Url = value;
                }
            }
        }
        public string WebTitle
        {
            get
            {
                if (WebBrowser != null && WebBrowser.Document != null)
                    return WebBrowser.Document.Title;
                return null;
            }
        }
        public string AccessTokenParameterName { get; protected set; }
    }
}
