using System;
using System.Diagnostics;
using System.Globalization;

namespace Ellemex.Framework.SmmBasics
{
    /// <summary>
    /// Opens a media URI through the data services (NMDataServices) as the COM interface the
    /// caller asks for. The data services are not installed with this build, so every open
    /// reports them absent and returns null, which callers treat as "no data services for this
    /// URI".
    /// </summary>
    public static class UriAccessFactory
    {
        public static T OpenUriAs<T>(Uri uri) where T : class
        {
            if (uri == null)
            {
                throw new ArgumentNullException("uri");
            }

            Trace.TraceWarning(string.Format(CultureInfo.InvariantCulture,
                "The data services are not available; {0} is not opened as {1}.", uri, typeof(T).Name));
            return null;
        }
    }
}
