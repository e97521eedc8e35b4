using System.Windows.Controls;

namespace Ellemex.Recode.Controls
{
    /// <summary>
    /// Lists the items of a media source (titles and streams) in the title selection.
    /// </summary>
    public class MediaSourceTreeListControl : UserControl
    {
    }
}
