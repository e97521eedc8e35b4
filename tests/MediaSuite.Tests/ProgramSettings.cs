using System.Reflection;
using System.Runtime.CompilerServices;
using SelleVan.Common;

namespace MediaSuite.Tests
{
    /// <summary>
    /// The program's settings (AppSolution.Configuration) for the tests: Configuration's constructor
    /// makes its MainWindow section, which holds a WPF Rect and does not load here, so the settings
    /// are made without it and given the timeline section only, with its defaults (the last project
    /// mode none). The engine stand-in reads that section when it makes a title.
    /// </summary>
    internal static class ProgramSettings
    {
        [ModuleInitializer]
        internal static void Supply()
        {
            Configuration settings = (Configuration)RuntimeHelpers.GetUninitializedObject(typeof(Configuration));
            settings.Timeline = new TimelineSetion();
            typeof(AppSolution).GetField("configuration", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, settings);
        }
    }
}
