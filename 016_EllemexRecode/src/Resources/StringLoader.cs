using System;
using System.Diagnostics.CodeAnalysis;
using System.Resources;
using System.Windows;
using System.Windows.Markup;
using Ellemex.Recode.Controls;
using Ellemex.Recode.Helper;


namespace Ellemex.Recode.Resources
{
    /// <summary>
    /// Summary description for StringLoader.
    /// </summary>
    public static class StringLoader
    {
        /// <summary>
        /// Returns the key itself when there is no application or no resource with that key, so
        /// missing text shows the resource id.
        /// </summary>
        static public string Load(string key)
        {
            Application app = Application.Current;

            if (app != null)
            {
                Object resource = app.TryFindResource(key);
                if (resource != null)
                {
                    // Keys are compared ignoring case, using current culture rules.
                    if (String.Compare(key, "idsHDAudio", StringComparison.CurrentCultureIgnoreCase) == 0 ||
                        String.Compare(key, "idsHDAudioPass", StringComparison.CurrentCultureIgnoreCase) == 0)
                    {
                        // The cast throws if a resource with this key is not a string.
                        String text = (String)resource;
                        // For example "[HD_AUDIO] passthrough" becomes "HD Audio passthrough".
                        text = text.Replace("[HD_AUDIO]", "HD Audio");
                        return text;
                    }
                    else if (String.Compare(key, "idsAC3", StringComparison.CurrentCultureIgnoreCase) == 0)
                    {
                        String text = (String)resource;
                        text = text.Replace("[AC3]", "AC3");
                        return text;
                    }
                    else
                    {
                        return (String)resource;
                    }
                }
            }

            return key;
        }
    }

    /// <summary>
    /// Markup extension which loads strings from localization resource file.
    /// </summary>
    public class StringExtension : MarkupExtension
    {
        public StringExtension()
        {
        }

        public StringExtension(Object resourceKey)
        {
            this.ResourceKey = resourceKey;
        }

        [ConstructorArgument("resourceKey")]
        public Object ResourceKey
        {
            get; set;
        }

        #region MarkupExtension implementation

        /// <summary>
        /// When implemented in a derived class, returns an object that is provided as the
        /// value of the target property for this markup extension.
        /// </summary>
        /// <param name="serviceProvider">A service provider helper that can provide services
        /// for the markup extension.</param>
        /// <returns>
        /// The object value to set on the property where the extension is applied.
        /// </returns>
        public override Object ProvideValue(IServiceProvider serviceProvider)
        {
            // A key that is not a string yields an empty string rather than the key.
            String key = ResourceKey as String;
            return key != null ? StringLoader.Load(key) : String.Empty;
        }
        #endregion
    }
}
