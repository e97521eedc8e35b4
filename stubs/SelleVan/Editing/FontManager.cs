// Stand-in for the editing engine's FontManager: the font families titles can use - the fonts installed on the system, by name.

using System.Collections.Generic;
using System.Linq;

namespace SelleVan.Editing
{
    public static class FontManager
    {
        public static IList<string> FontFamilies
        {
            get
            {
                return System.Windows.Media.Fonts.SystemFontFamilies
                    .Select(family => family.Source)
                    .OrderBy(name => name, System.StringComparer.CurrentCultureIgnoreCase)
                    .ToList();
            }
        }
    }
}
