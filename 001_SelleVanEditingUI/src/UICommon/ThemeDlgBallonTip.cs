/*
 * A balloon tip that shows only when Configuration.MovieWizard.CanShowDefaultOneClickTip allows
 * it, and counts its visibility changes in the configuration.
 */
using static SelleVan.Common.AppSolution;
using System.Windows.Markup;

namespace SelleVan.EditingUI.UICommon
{
    [ContentProperty("Content")]
    public class ThemeDlgBallonTip : BalloonTip
    {            
        override protected void AfterBalloonVisibleChange()
        {
            // The counter stops at 10, and each increment below that is saved at once.
            if (Configuration.MovieWizard.DefaultOneClickTipCount < 10)
            {
                ++Configuration.MovieWizard.DefaultOneClickTipCount;
                Configuration.Save();
            }
        }

        protected override bool CanShowTip()
        {
            return Configuration.MovieWizard.CanShowDefaultOneClickTip;
        }
    }
}
