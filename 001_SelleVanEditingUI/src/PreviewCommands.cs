/*
 * Holds the preview actions as static, readonly CompositeCommand fields, each created once when
 * the class is first used. Every control that assigns one of them, like the full-screen control
 * bar's buttons, shares that single instance with the rest of the program.
 */
using SelleVan.Common;

namespace SelleVan.EditingUI
{
	public static class PreviewCommands
	{
		public static readonly CompositeCommand FullScreenCommand = new CompositeCommand();
		public static readonly CompositeCommand SetSafeAreaCommand = new CompositeCommand();
		public static readonly CompositeCommand SetRulersCommand = new CompositeCommand();
		public static readonly CompositeCommand SnapShotCommand = new CompositeCommand();
		public static readonly CompositeCommand PlayPauseCommand = new CompositeCommand();
		public static readonly CompositeCommand JumpToNextCutCommand = new CompositeCommand();
		public static readonly CompositeCommand JumpToPreviousCutCommand = new CompositeCommand();
		public static readonly CompositeCommand JumpToFirstFrameCommand = new CompositeCommand();
		public static readonly CompositeCommand JumpToLastFrameCommand = new CompositeCommand();
		/// <summary>
		/// One command serves both frame-step directions: the full-screen bar passes -1L for the
		/// previous frame and 1L for the next.
		/// </summary>
		public static readonly CompositeCommand SeekFrameCommand = new CompositeCommand();
		public static readonly CompositeCommand PlayCommand = new CompositeCommand();
		public static readonly CompositeCommand PauseCommand = new CompositeCommand();
		public static readonly CompositeCommand StopCommand = new CompositeCommand();
		public static readonly CompositeCommand EscapeCommand = new CompositeCommand();
		public static readonly CompositeCommand EnableHWACommand = new CompositeCommand();
		public static readonly CompositeCommand DisableHWACommand = new CompositeCommand();
	}
}
