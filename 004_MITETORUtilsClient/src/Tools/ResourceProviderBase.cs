/*
 * Loads a WPF resource dictionary from a URI once at construction and answers key lookups against
 * it, returning null for absent keys.
 */
namespace MITETOR.Utils.Client.Tools
{
    using System;
    using System.Linq;
    using System.Windows;

    public class ResourceProviderBase
    {
        protected ResourceDictionary Resource
        {
            get;
            set;
        }

        public ResourceProviderBase(string resourceUri)
        {
            Uri uri = new Uri(resourceUri, UriKind.RelativeOrAbsolute);
            // The URI may be relative or absolute. The cast leaves Resource null when the loaded
            // component is not a ResourceDictionary.
            Resource = Application.LoadComponent(uri) as ResourceDictionary;
        }

        protected object ValueForResourceKey(string key)
        {
            if (!Resource.Contains(key))
                return null;

            return Resource[key];
        }
    }
}
