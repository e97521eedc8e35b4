using System;
using System.Collections.Generic;

namespace MITETOR.WebCommunity.Core.Interfaces
{
    /// <summary>
    /// Limits, categories, languages and links of the community chosen with SetCommunity.
    /// </summary>
    public interface IWebCommunityInfoProvider
    {
        void SetCommunity(string communityId);
        IDictionary<string, string> SupportedCategories { get; }
        IDictionary<string, string> SupportedLanguages { get; }
        IList<string> AcceptedMediaTypes { get; }
        Int64 MaxAllowedDuration { get; }
        Int64 MaxAllowedSize { get; }
        Uri CreateAccountURL { get; }
        Uri TermsOfUseURL { get; }
    }
}
