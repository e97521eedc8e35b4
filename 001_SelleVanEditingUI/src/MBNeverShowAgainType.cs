/*
 * Kinds of never-show-again choice: none, or a mode change.
 */
namespace SelleVan.EditingUI
{
    public enum MBNeverShowAgainType
    {
        TypeNone,
        ModeChange
    }
}
