using System.Collections.Generic;
using System.Windows;
using MITETOR.Utils.Client.Interface;
using MITETOR.Utils.Client.NotificationCenter.Interfaces;
using MITETOR.WebCommunity.Core.Interfaces;
using MITETOR.WebCommunity.Export.Interop.Interfaces;

namespace MITETOR.WebCommunity.Export.Model.Interfaces
{
    /// <summary>
    /// Shows the export windows for a batch of items and reports each item's outcome.
    /// </summary>
    public interface ICommunityExportDirector : IViewDirector, IObserver
    {
        void ComposeView(bool showModal, Window owner, IList<IMediaItem> mediaItems);
        IList<ITransferResultItem> RetrieveResults();
    }
}
