/*
 * Holds one community's settings: identity, display name and logo, links, upload and download
 * support, media limits, categories, credential details and authentication manager.
 */
using MITETOR.WebCommunity.Core.Interfaces;
using System;
using System.Collections.Generic;
using System.Windows.Media.Imaging;

namespace MITETOR.WebCommunity.Core.Model.Web
{
    public class Community : ICommunity
    {
        #region Constructors
        /// <summary>
        /// Only Id is set here; every other property keeps its default until assigned.
        /// </summary>
        public Community(string id)
        {
            Id = id;
        }
        #endregion Constructors

        /// <summary>
        /// Lower-case id strings. CommunityLogoProvider lowercases ids anyway when it builds a logo
        /// key.
        /// </summary>
        public const string Kwick = "kwick";
        public const string MyEllemex = "mynero";
        public const string MySpace = "myspace";
        public const string Youtube = "youtube";
        public const string Flickr = "flickr";
        public const string Facebook = "facebook";
        #region Public Properties
        public string Id { get; private set; }
        public string FriendlyName { get; set; }
        public BitmapFrame Logo { get; set; }
        public Uri CreateAccount { get; set; }
        public Uri TermsOfService { get; set; }
        public Uri HomePage { get; set; }
        public bool IsUploadSupported { get; set; }
        public bool IsDownloadSupported { get; set; }
        public IList<string> AcceptedMediaTypes { get; set; }
        public long MaxAllowedDuration { get; set; }
        public long MaxAllowedSize { get; set; }
        public IWebAuthentication AuthenticationManager { get; set; }
        public IDictionary<string, string> Categories { get; set; }
        public string CredentialType { get; set; }
        public string Benefits { get; set; }
        public string AccessTokenParameterName { get; set; }
        #endregion Public Properties
    }
}
