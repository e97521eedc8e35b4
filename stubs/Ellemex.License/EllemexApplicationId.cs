// Stand-in for the licence system's application ids: the names of the applications and content packages a licence can allow.
namespace Ellemex.License
{
    public enum EllemexApplicationId
    {
        SelleVan = 1,
        Recode,
        StartScreen,
        MovieTemplateApp,
        MakePictureInPicture,
        MakePictureInPicturePlus,
        IDApp_TensorSR,
    }
}
