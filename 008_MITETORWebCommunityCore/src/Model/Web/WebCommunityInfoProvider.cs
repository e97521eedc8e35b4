/*
 * Reports what one community supports (categories, languages, media types, size and duration
 * limits, signup and terms links) by querying the calling thread's web object from the pool.
 * SetCommunity must run first, because every getter except SupportedLanguages passes Community to
 * SetProviderSafely on the MITETORWeb view and then reads the MITETORWebInfo view. Since
 * WebInstancePool hands the same per-thread object to both views, the provider set by the first
 * call is the one the second call reads from. Exceptions from the web object are swallowed, and
 * the getter returns an empty collection, zero, or a URL built from the id instead.
 */
using NMCoFoundationLib;
using MITETOR.Utils.Client.Interface;
using MITETOR.WebCommunity.Core.Extensions;
using MITETOR.WebCommunity.Core.Interfaces;
using MITETOR.StringResources;
using System;
using System.Collections.Generic;

namespace MITETOR.WebCommunity.Core.Model.Web
{
    public class WebCommunityInfoProvider : IWebCommunityInfoProvider
    {
        #region Constructor & Events

        public WebCommunityInfoProvider(IWebInstancePool webInstancePool, INMCoFoundationConverter nmcfConverter)
        {
            NMCoFoundationConverter = nmcfConverter;
            this.WebInstancePool = webInstancePool;
        }

        #endregion

        #region Properties

        private INMCoFoundationConverter NMCoFoundationConverter { get; set; }

        private IWebInstancePool WebInstancePool { get; set; }

        /// <summary>
        /// Community id used for every provider switch; it is null until SetCommunity runs, and in
        /// that state the two URL getters throw NullReferenceException when they reach their
        /// fallback path.
        /// </summary>
        private string Community { get; set; }

        #endregion

        #region Methods and Private functions

        /// <summary>
        /// Only stores the id and makes no web call here, so each getter applies it again on every
        /// read.
        /// </summary>
        public void SetCommunity(string communityId)
        {
            this.Community = communityId;
        }

        #endregion

        #region IWebCommunityInfoProvider

        /// <summary>
        /// Supported Categories of Community.
        /// </summary>
        public IDictionary<string, string> SupportedCategories
        {
            get
            {
                INMCFConstStringStringDictionary cats = null;

                try
                {
                    // Setting the provider and reading the categories share one try block, so an
                    // exception from either call leads to the empty dictionary below.
                    this.WebInstancePool.MITETORWeb.SetProviderSafely(Community);
                    cats = this.WebInstancePool.MITETORWebInfo.AvailableCategories;
                    if (cats != null)
                    {
                        return NMCoFoundationConverter.StringStringDictionaryToCSDictionary(cats);
                    }
                }
                catch (Exception)
                {
                }

                // Reached when the categories are null or a call threw; callers always get a new
                // empty dictionary, never null.
                return new Dictionary<string, string>();
            }
        }

        /// <summary>
        /// Supported Languages of Community.
        /// </summary>
        public IDictionary<string, string> SupportedLanguages
        {
            get
            {
                var langs = new Dictionary<string, string>();

                // The language list is fixed in code and not read from the web object. The
                // comparison is case-sensitive: "kwick" gets German and English only, while any
                // other id, including null or "Kwick", gets all six. Keys are three-letter codes
                // and values are localized display names.
                if (Community == "kwick")
                {
                    langs["DEU"] = Strings.IDS_GERMAN;
                    langs["ENG"] = Strings.IDS_ENGLISH;
                }
                else
                {
                    langs["ENG"] = Strings.IDS_ENGLISH;
                    langs["ESP"] = Strings.IDS_SPANISH;
                    langs["JPN"] = Strings.IDS_JAPANESE;
                    langs["DEU"] = Strings.IDS_GERMAN;
                    langs["FRA"] = Strings.IDS_FRENCH;
                    langs["ITA"] = Strings.IDS_ITALIAN;
                }

                return langs;
            }
        }

        public IList<string> AcceptedMediaTypes
        {
            get
            {
                INMCFStringEnumerator enumerator = null;

                try
                {
                    this.WebInstancePool.MITETORWeb.SetProviderSafely(Community);
                    // GetEnumerator is inside the try, so a null SupportedMediaTypes
                    // (NullReferenceException) or a COM failure leaves enumerator null and the
                    // getter returns an empty list.
                    enumerator = this.WebInstancePool.MITETORWebInfo.SupportedMediaTypes.GetEnumerator();
                }
                catch (Exception)
                {
                }

                if (enumerator != null)
                {
                    return NMCoFoundationConverter.StringEnumeratorToStringList(enumerator);
                }

                return new List<string>();
            }
        }

        public Int64 MaxAllowedDuration
        {
            get
            {
                string result = null;

                try
                {
                    this.WebInstancePool.MITETORWeb.SetProviderSafely(Community);
                    // The restriction comes back as an object and is cast to string; a value of
                    // another type throws InvalidCastException, which the catch turns into the 0
                    // result.
                    result = (string)this.WebInstancePool.MITETORWebInfo.GetRestriction("MITETOR.WebDSPlugin.MaxMediaDuration");
                }
                catch (Exception)
                {
                }

                if (!String.IsNullOrEmpty(result))
                {
                    // Conversion runs outside the try: a restriction of "600" returns 600, but a
                    // non-numeric string throws FormatException to the caller.
                    return Convert.ToInt64(result);
                }
                // 0 is returned for a missing, empty or failed lookup.
                return 0L;
            }
        }

        public Int64 MaxAllowedSize
        {
            get
            {
                string result = null;

                try
                {
                    this.WebInstancePool.MITETORWeb.SetProviderSafely(Community);
                    // Same flow as MaxAllowedDuration, only with the size restriction key.
                    result = (string)this.WebInstancePool.MITETORWebInfo.GetRestriction("MITETOR.WebDSPlugin.MaxMediaSize");
                }
                catch (Exception)
                {
                }

                if (!String.IsNullOrEmpty(result))
                {
                    return Convert.ToInt64(result);
                }
                return 0L;
            }
        }

        public Uri CreateAccountURL
        {
            get
            {
                string url = null;

                try
                {
                    this.WebInstancePool.MITETORWeb.SetProviderSafely(Community);
                    url = this.WebInstancePool.MITETORWebInfo.GetLink(MITETORWebDSPluginLib.MITETORInfoLinkType.LINK_REGISTER);
                }
                catch (Exception)
                {
                }

                if (!String.IsNullOrEmpty(url))
                {
                    // Also outside the try, so a malformed link from the web object throws
                    // UriFormatException instead of using the fallback.
                    return new Uri(url);
                }
                return new Uri(string.Format("http://{0}.com", Community.ToLower()));
            }
        }

        public Uri TermsOfUseURL
        {
            get
            {
                string url = null;

                try
                {
                    this.WebInstancePool.MITETORWeb.SetProviderSafely(Community);
                    url = this.WebInstancePool.MITETORWebInfo.GetLink(MITETORWebDSPluginLib.MITETORInfoLinkType.LINK_TOU);
                }
                catch (Exception)
                {
                }

                if (!String.IsNullOrEmpty(url))
                {
                    return new Uri(url);
                }
                // Same fallback as CreateAccountURL, so when neither link is available both
                // properties return the same address.
                return new Uri(string.Format("http://{0}.com", Community.ToLower()));
            }
        }

        #endregion
    }
}
