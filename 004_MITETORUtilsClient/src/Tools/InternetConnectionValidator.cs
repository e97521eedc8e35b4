/*
 * Treats connectivity as present when a single web request to a configured address, using a
 * configured method and timeout, returns HTTP 200. Settings are fixed at construction, and each
 * Validate call sends a new request.
 */
namespace MITETOR.Utils.Client.Tools
{
    using System;
    using System.Net;
    using MITETOR.Utils.Client.Interface;

    public class InternetConnectionValidator : IValidator
    {
        private string TargetUri
        {
            get;
            set;
        }

        private string HttpMethod
        {
            get;
            set;
        }

        private int Timeout
        {
            get;
            set;
        }

        public InternetConnectionValidator(string targetUri, string httpMethod, int timeout)
        {
            if (string.IsNullOrEmpty(targetUri))
                throw new ArgumentNullException("targatUri");
            if (string.IsNullOrEmpty(httpMethod))
                throw new ArgumentNullException("httpMethod");

            TargetUri = targetUri;
            HttpMethod = httpMethod;
            Timeout = timeout;
        }
        public bool Validate()
        {
            return IsConnectedToInternet();
        }

        private bool IsConnectedToInternet()
        {
            try
            {
                WebRequest webRequest = HttpWebRequest.Create(TargetUri);

                webRequest.Method = HttpMethod;
                // WebRequest.Timeout is in milliseconds, and running out of time raises
                // WebException, which is reported as false.
                webRequest.Timeout = Timeout;

                using (WebResponse webResponse = webRequest.GetResponse())
                {
                    if (webResponse != null)
                    {
                        HttpWebResponse response = webResponse as HttpWebResponse;
                        // Any status other than 200 counts as not connected. For HTTP error
                        // statuses, GetResponse throws WebException instead, which is caught
                        // below.
                        return response.StatusCode == HttpStatusCode.OK;
                    }

                    return false;
                }
            }
            catch (WebException)
            {
                // Only WebException maps to false. Other exceptions, such as a malformed address
                // rejected by Create, propagate to the caller.
                return false;
            }
        }
    }
}
