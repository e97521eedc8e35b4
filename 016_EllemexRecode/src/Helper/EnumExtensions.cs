using System;
using System.ComponentModel;
using System.Reflection;
using Ellemex.Recode.CommonContracts;
using Ellemex.Recode.Resources;

namespace Ellemex.Recode.Helper
{
    /// <summary>
    /// The text shown for an enum value: its localizable description (a string key), else its
    /// plain description, else its name.
    /// </summary>
    public static class EnumExtensions
    {
        public static string GetLocalizedDescription(this Enum value)
        {
            if (value == null)
            {
                return string.Empty;
            }
            // An alias shares its value with the member it names, and ToString may give either
            // name, so the description is looked for on every field of the value.
            foreach (FieldInfo field in value.GetType().GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                if (!value.Equals(field.GetValue(null)))
                {
                    continue;
                }
                LocalizableDescriptionAttribute localizable = (LocalizableDescriptionAttribute)Attribute.GetCustomAttribute(field, typeof(LocalizableDescriptionAttribute));
                if (localizable != null)
                {
                    return StringLoader.Load(localizable.Description);
                }
                DescriptionAttribute description = (DescriptionAttribute)Attribute.GetCustomAttribute(field, typeof(DescriptionAttribute));
                if (description != null)
                {
                    return description.Description;
                }
            }
            return value.ToString();
        }
    }
}
