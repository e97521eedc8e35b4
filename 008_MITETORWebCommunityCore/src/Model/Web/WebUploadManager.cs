/*
 * Sends a file by path, or a stream, to a community's server through the per-thread web object
 * after asking the community's authentication manager whether the user is signed in. The overloads
 * with properties first write each UploadProperty under its lower-cased name on the MITETORWeb
 * view, then call the plain overloads. This relies on the same per-thread object keeping those
 * values until the upload call. ExternalException from the web object becomes
 * ApplicationException.
 */
using MITETOR.WebCommunity.Core.Exceptions;
using MITETOR.WebCommunity.Core.Extensions;
using MITETOR.WebCommunity.Core.Interfaces;
using MITETOR.WebCommunity.Core.Model.Data;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace MITETOR.WebCommunity.Core.Model.Web
{
    /// <summary>
    /// Uploads files or streams to a community through the per-thread web instance; when the user
    /// is not authenticated it fails, so no file not sent is taken as uploaded.
    /// </summary>
    public class WebUploadManager : IWebUploadManager
    {
        #region Constructor

        public WebUploadManager(IWebInstancePool webInstancePool)
        {
            this.WebInstancePool = webInstancePool;
        }

        #endregion

        #region Properties

        private IWebInstancePool WebInstancePool { get; set; }

        #endregion

        public void Upload(ICommunity community, ITransferStream stream, string filename)
        {
            // When the manager is a WebLogin, this check can itself log in again, so it may make
            // web calls before the upload.
            if (community.AuthenticationManager.IsAuthenticated)
            {
                try
                {
                    this.WebInstancePool.MITETORWeb.SetProviderSafely(community.Id);
                    // The stream is cast to the COM IStream interface; an object that does not
                    // implement it throws InvalidCastException, which the ExternalException catch
                    // does not handle.
                    if (!this.WebInstancePool.MITETORWebUpload.UploadStream((System.Runtime.InteropServices.ComTypes.IStream)stream, filename))
                    {
                        // On a false return, the error info view of the same per-thread object is
                        // read: a non-empty server message becomes ServerResponseErrorException,
                        // otherwise the generic failure is thrown.
                        var webError = this.WebInstancePool.MITETORWebErrorInfo;
                        if (webError != null && !String.IsNullOrEmpty(webError.ErrorMessage)) throw new ServerResponseErrorException(webError.ErrorMessage);
                        throw new ApplicationException("Upload operation failed.");
                    }
                }
                catch (ExternalException)
                {
                    // Any ExternalException, from the provider switch or the upload, becomes this
                    // generic message.
                    throw new ApplicationException("Upload operation failed.");
                }
            }
            else
            {
                throw new ApplicationException("Not signed in.");
            }
        }

        public void Upload(ICommunity community, string filename)
        {
            if (community.AuthenticationManager.IsAuthenticated)
            {
                try
                {
                    this.WebInstancePool.MITETORWeb.SetProviderSafely(community.Id);
                    if (!this.WebInstancePool.MITETORWebUpload.Upload(filename))
                    {
                        // Unlike the stream overload, this path does not read error info, so a
                        // server message is not passed on.
                        throw new ApplicationException("Upload operation failed.");
                    }
                }
                catch (ExternalException)
                {
                    throw new ApplicationException("Upload operation failed.");
                }
            }
            else
            {
                throw new ApplicationException("Not signed in.");
            }
        }

        public void Upload(ICommunity community, ITransferStream stream, string filename, IDictionary<UploadProperty, string> properties)
        {
            // Properties are written before the authentication check, so they are set even when
            // the upload then fails with "Not signed in.".
            SetProperties(community, properties);
            Upload(community, stream, filename);
        }

        public void Upload(ICommunity community, string filename, IDictionary<UploadProperty, string> properties)
        {
            SetProperties(community, properties);
            Upload(community, filename);
        }

        private void SetProperties(ICommunity community, IDictionary<UploadProperty, string> properties)
        {
            try
            {
                this.WebInstancePool.MITETORWeb.SetProviderSafely(community.Id);
                foreach (var key in properties.Keys)
                {
                    // Names come from the enum through ToString().ToLower(), so a member named
                    // Title would be written as "title".
                    this.WebInstancePool.MITETORWeb.Property[key.ToString().ToLower()] = properties[key];
                }
            }
            catch (ExternalException)
            {
            }
        }
    }
}
