// Stand-in for the licence system's ProductType: the content packages (theme packs) a licence can include.

namespace Ellemex.License
{
    public enum ProductType
    {
        BasicThemes = 1,
        LifeThemes = 2,
        FreeThemesPackDay = 3,
        FreeThemesPackAction = 4,
        FreeThemesPackVertical = 5,
    }
}
