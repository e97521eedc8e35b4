// Stand-in for the editing engine's ApplyThemeFinishedEvent: raised when a movie theme finished applying.

using System;
using SelleVan.Common;

namespace SelleVan.Editing
{
    public class ApplyThemeFinishedEvent : CompositeWpfEvent<EventArgs>
    {
    }
}
