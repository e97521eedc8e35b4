// Stand-in for the editing engine's PreTrimAction: what a finished trim asks the editor to do.

namespace SelleVan.Preview.Interface
{
    public enum PreTrimAction
    {
        DoPreTrim,
        SetTrimInfo,
        ChangeInOut,
        ChangeImageLength,
        UpdateDuration,
        UpdateAssetMarkInOut,
        MakeSubClip,
    }
}
