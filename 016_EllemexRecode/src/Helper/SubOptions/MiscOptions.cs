namespace Ellemex.Recode.Helper.SubOptions
{
    /// <summary>
    /// The page the options dialog opens with.
    /// </summary>
    public class MiscOptions
    {
        public OptionsPage DefOptionsPage;
    }
}
