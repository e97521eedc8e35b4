// Stand-in for the Nfx UX library's BbcodeTextBlock: a text block for BBCode-formatted text; here it shows the text as is.
using System.Windows.Controls;

namespace Ellemex.Framework.UXLibrary.Controls
{
    public class BbcodeTextBlock : TextBlock
    {
    }
}
