// Stand-in for the licence system's application ids: the names of the applications and content packages a licence can allow.
namespace Ellemex.License
{
    public enum EllemexApplicationId
    {
        None = 0,
        SelleVan,
        Recode,
        StartScreen,
        MovieTemplateApp,
        MakePictureInPicture,
        MakePictureInPicturePlus,
        IDApp_TensorSR,
    }
}
