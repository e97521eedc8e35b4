/*
 * Describes one web community as read-only facts: its identity and links, which transfer
 * directions it supports, the media types, duration and size an upload must keep to, its
 * categories and texts, and the authentication manager used to sign in.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media.Imaging;

namespace MITETOR.WebCommunity.Core.Interfaces
{
    /// <summary>
    /// A web community to upload to, with its limits, links and sign-in manager.
    /// </summary>
    public interface ICommunity
    {
        string Id { get; }
        string FriendlyName { get; }
        BitmapFrame Logo { get; }
        Uri CreateAccount { get; }
        Uri TermsOfService { get; }
        Uri HomePage { get; }
        bool IsUploadSupported { get; }
        bool IsDownloadSupported { get; }
        IList<string> AcceptedMediaTypes { get; }
        long MaxAllowedDuration { get; }
        long MaxAllowedSize { get; }
        IWebAuthentication AuthenticationManager { get; }
        IDictionary<string, string> Categories { get; }
        string CredentialType { get; }
        string Benefits { get; }
        string AccessTokenParameterName { get; }
    }
}
