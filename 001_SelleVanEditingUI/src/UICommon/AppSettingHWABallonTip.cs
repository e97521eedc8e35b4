/*
 * A balloon tip that does nothing after visibility changes and may show only while
 * Configuration.Editing.HWAToolTipCount is 3 or less.
 */
using System.Windows.Markup;
using static SelleVan.Common.AppSolution;

namespace SelleVan.EditingUI.UICommon
{
    [ContentProperty("Content")]
    public class AppSettingHWABallonTip : BalloonTip
    {
        override protected void AfterBalloonVisibleChange()
        {
            
        }

        protected override bool CanShowTip()
        {
            return Configuration.Editing.HWAToolTipCount <= 3;
        }
    }
}
