/*
 * Static composite commands shared by the header's menus and buttons. Each HeaderBar instance
 * registers its own handler and can-execute test into them, keyed by its hash code, and
 * HeaderBar.UpdateHeaderBarCommands raises their change notifications. As static readonly fields
 * they last for the whole app domain.
 */
namespace SelleVan
{
    using SelleVan.Common;
    using System.Runtime.CompilerServices;

    public static class HeaderBarCommands
    {
        public static readonly CompositeCommand HomeButtonCommand = new CompositeCommand();
        public static readonly CompositeCommand ToolsEraseDiscCommand = new CompositeCommand();
        public static readonly CompositeCommand ToolsDiscInfoCommand = new CompositeCommand();
        public static readonly CompositeCommand ToolsFinalizeDiscCommand = new CompositeCommand();
        public static readonly CompositeCommand ToolsMakeCoverCommand = new CompositeCommand();
        public static readonly CompositeCommand ToolsKwikMediaCommand = new CompositeCommand();
        public static readonly CompositeCommand ToolsBurnDiscImageCommand = new CompositeCommand();
        public static readonly CompositeCommand OptionsAppSettingsCommand = new CompositeCommand();
        public static readonly CompositeCommand OptionsRecordingFormatCommand = new CompositeCommand();
        public static readonly CompositeCommand DisplayKeyShortcutsCommand = new CompositeCommand();
    }
}
