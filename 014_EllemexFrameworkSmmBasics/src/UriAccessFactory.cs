using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;

namespace Ellemex.Framework.SmmBasics
{
    /// <summary>
    /// Opens a media URI through the data services (NMDataServices) as the COM interface the
    /// caller asks for. A local file is opened by the data services' file access, which reads its
    /// metadata; any other URI, or an interface the file access doesn't offer, gives null, which
    /// callers treat as "no data services for this URI".
    /// </summary>
    public static class UriAccessFactory
    {
        public static T OpenUriAs<T>(Uri uri) where T : class
        {
            if (uri == null)
            {
                throw new ArgumentNullException("uri");
            }

            if (uri.IsFile && File.Exists(uri.LocalPath))
            {
                T access = new NMDataServicesLib.NMDSMediaFileClass(uri.LocalPath) as T;
                if (access != null)
                {
                    return access;
                }
            }

            Trace.TraceWarning(string.Format(CultureInfo.InvariantCulture,
                "The data services are not available; {0} is not opened as {1}.", uri, typeof(T).Name));
            return null;
        }
    }
}
