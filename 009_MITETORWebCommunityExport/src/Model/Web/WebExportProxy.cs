/*
 * Web proxy for export that narrows the base community list to the communities supporting upload
 * and keeps the upload manager it is given. The filtered list is rebuilt on every read of
 * Communities.
 */
using System.Collections.Generic;
using System.Linq;
using MITETOR.WebCommunity.Core.Interfaces;
using MITETOR.WebCommunity.Core.Model.Web;

namespace MITETOR.WebCommunity.Export.Model.Web
{
    public class WebExportProxy : WebProxyBase, IWebExportProxy
    {
        public WebExportProxy(IList<ICommunity> communities, IWebUploadManager webUploadManager) : base(communities)
        {
            UploadManager = webUploadManager;
        }

        public IWebUploadManager UploadManager { get; private set; }

        public override IList<ICommunity> Communities
        {
            get { return base.Communities.Where(item => item.IsUploadSupported).ToList(); }
        }
    }
}
