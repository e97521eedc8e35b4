/*
 * A balloon tip that is always allowed to show and takes no action after its visibility changes.
 */
using System.Windows.Markup;

namespace SelleVan.EditingUI.UICommon
{
    [ContentProperty("Content")]
    public class SubtitleGuideBalloonTip : SelleVan.EditingUI.UICommon.BalloonTip
    {
        override protected void AfterBalloonVisibleChange()
        {
        }

        protected override bool CanShowTip()
        {
            return true;
        }
    }    
}
