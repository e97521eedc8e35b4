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
            FieldInfo field = value.GetType().GetField(value.ToString());
            if (field == null)
            {
                return value.ToString();
            }
            LocalizableDescriptionAttribute localizable = (LocalizableDescriptionAttribute)Attribute.GetCustomAttribute(field, typeof(LocalizableDescriptionAttribute));
            if (localizable != null)
            {
                return StringLoader.Load(localizable.Description);
            }
            DescriptionAttribute description = (DescriptionAttribute)Attribute.GetCustomAttribute(field, typeof(DescriptionAttribute));
            return description != null ? description.Description : value.ToString();
        }
    }
}
