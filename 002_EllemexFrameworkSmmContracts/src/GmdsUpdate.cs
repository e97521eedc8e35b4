using System;
using System.Runtime.InteropServices;

namespace Ellemex.Framework.SmmContracts
{
    /// <summary>
    /// The update mode defines what should happen if no matching entry is found 
    /// in the meta data store data base.
    /// </summary>
    [ComVisible(true), Guid("2BC5CA49-21B7-49A1-AA7B-184BA15022F2")]
    public enum GmdsUpdate
    {
        /// <summary>
        /// If the value is Immediate, Global Meta Data Store (GMDS) will immediately extract the meta data even if there
        /// is a connection to a remote service. If the value is Immediate and there is no connection, GMDS will return 
        /// null/empty and write a message to the log.
        /// </summary>
        Immediate = 0, 

        /// <summary>
        /// If the value is Lazy GMDS will start extraction in a background thread if there is no connection to a remote 
        /// service or the remote service cannot be queried. GmdsUpdate.Immediate cannot be combined with GmdsUpdate.Lazy.
        /// Specifying this option means that the contract implementing this operation might occasionally/often return 
        /// empty lists, that could be non-empty if the request were specified to be immediate. This is typically important 
        /// when extracting meta data from files residing on a remote device such as a mobile phone with a slow storage, 
        /// because querying this device is rather slow. In such cases it is more user friendly to extract in a background
        /// thread and update the GUI when done, rather than to blockade GUI updates until extraction is done and GMDS has 
        /// returned. You can register for change notification events to notice when new meta data are available.
        /// </summary>
        Lazy = 1, 

        /// <summary>
        /// The data are written or extracted in a new background thread; the call returns at once.
        /// </summary>
        NewThread = 2,

        /// <summary>
        /// The data are written or extracted synchronously in the calling thread.
        /// </summary>
        SyncAsync = 3,
    }
}
