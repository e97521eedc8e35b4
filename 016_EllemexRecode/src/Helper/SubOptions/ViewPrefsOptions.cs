namespace Ellemex.Recode.Helper.SubOptions
{
    /// <summary>
    /// View settings: whether the preview is switched off.
    /// </summary>
    public class ViewPrefsOptions
    {
        public bool DisablePreviewChecked;
    }
}
