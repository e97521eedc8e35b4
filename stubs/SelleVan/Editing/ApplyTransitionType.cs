// Stand-in for the editing engine's ApplyTransitionType: where an automatic transition goes.

namespace SelleVan.Editing
{
    public enum ApplyTransitionType
    {
        ApplyForCut,
        FadeIn,
        FadeOut,
        OnAllAvairableSource,
        OnEmpytSource,
        RandomOnAllAvairableSource,
        RandomOnEmpytSource,
    }
}
