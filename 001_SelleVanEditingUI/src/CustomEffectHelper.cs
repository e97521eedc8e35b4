using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using SelleVan.Assets.Interface;
using SelleVan.Common;

namespace SelleVan.EditingUI
{
    /// <summary>
    /// The user's own effects ("My effects"): an effect, title or transition saved under a name of
    /// its own, one file a name, in a folder per kind of effect; and the list of favourites.
    /// </summary>
    public static class CustomEffectHelper
    {
        private const string MyEffectExtension = ".xml";
        private const string FavoritesFileName = "Favorites.txt";

        /// <summary>
        /// The file a custom effect of the kind is saved to under the name.
        /// </summary>
        public static string GetEffectPath(AssetType type, Guid effectId, string name, string baseEffectName)
        {
            return Path.Combine(GetFolder(type), name + MyEffectExtension);
        }

        /// <summary>
        /// A custom effect keeps its name; any other is offered its own (or the base effect's) name
        /// with the first number that no saved effect of the kind uses yet, e.g. "Blur 1", "Blur 2".
        /// </summary>
        public static string GetDefaultEffectName(bool isCustom, AssetType type, Guid effectId, string name, string baseEffectName)
        {
            if (isCustom && !string.IsNullOrEmpty(name))
            {
                return name;
            }

            string stem = !string.IsNullOrEmpty(baseEffectName) ? baseEffectName : (name ?? string.Empty);
            int number = 1;
            string candidate;
            do
            {
                candidate = string.Format(CultureInfo.InvariantCulture, "{0} {1}", stem, number).Trim();
                number++;
            }
            while (File.Exists(GetEffectPath(type, effectId, candidate, baseEffectName)));
            return candidate;
        }

        /// <summary>
        /// Adds a saved effect to the favourites of its kind (once).
        /// </summary>
        public static void AddMyEffectToFavorite(AssetType type, string customName)
        {
            if (string.IsNullOrEmpty(customName))
            {
                return;
            }

            string path = Path.Combine(GetFolder(type), FavoritesFileName);
            List<string> favorites = File.Exists(path) ? File.ReadAllLines(path).ToList() : new List<string>();
            if (!favorites.Contains(customName))
            {
                favorites.Add(customName);
                File.WriteAllLines(path, favorites);
            }
        }

        private static string GetFolder(AssetType type)
        {
            string folder = Path.Combine(AppData.EffectsConfigFolder, "MyEffects", type.ToString());
            Directory.CreateDirectory(folder);
            return folder;
        }
    }
}
