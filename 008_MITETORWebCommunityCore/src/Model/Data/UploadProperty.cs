namespace MITETOR.WebCommunity.Core.Model.Data
{
    /// <summary>
    /// Properties sent with an upload; the web plug-in receives each under its lower-cased name.
    /// </summary>
    public enum UploadProperty
    {
        Title,
        Description,
        Keywords,
        Category,
        Language,
        Privacy,
        PrivacySetting
    }
}
