/*
 * Passes each call unchanged to the engine's TimelineHelper in SelleVan.Editing, so code in this
 * namespace can reach it under the same names. Arguments go through as given. Results and
 * exceptions come straight back, because nothing is caught or checked here. The frame and time
 * conversions are in the other part of this partial class.
 */
using System.Collections.Generic;
using SelleVan.Editing;

namespace SelleVan.EditingUI
{
    /// <summary>
    /// The timeline helpers the editing engine provides, reached from the editor's namespace.
    /// </summary>
    public static partial class TimelineHelper
    {
        public static TransitionItem CreateFadeInTransition(double frameRate)
        {
            // The full namespace is needed because an unqualified TimelineHelper here resolves to
            // this class, and the call would run into itself.
            return SelleVan.Editing.TimelineHelper.CreateFadeInTransition(frameRate);
        }

        public static TransitionItem CreateFadeOutTransition(double frameRate)
        {
            return SelleVan.Editing.TimelineHelper.CreateFadeOutTransition(frameRate);
        }

        public static TransitionItem CreateCrossFadeTransition(double frameRate)
        {
            return SelleVan.Editing.TimelineHelper.CreateCrossFadeTransition(frameRate);
        }

        public static void ExpressToAdvancedTimeline(Timeline easyMovie, Timeline advancedMovie)
        {
            // The first argument is the easy timeline and the second the advanced one, in the
            // order the engine takes them.
            SelleVan.Editing.TimelineHelper.ExpressToAdvancedTimeline(easyMovie, advancedMovie);
        }

        public static bool AddVideoToTimeline(Timeline movie, string filePath)
        {
            return SelleVan.Editing.TimelineHelper.AddVideoToTimeline(movie, filePath);
        }

        public static IList<string> GetFileNamesFromNeeStream(string neeStream)
        {
            return SelleVan.Editing.TimelineHelper.GetFileNamesFromNeeStream(neeStream);
        }

        public static bool IsOverwriteToPip(EffectItem effect)
        {
            return SelleVan.Editing.TimelineHelper.IsOverwriteToPip(effect);
        }

        public static void Overwrite(EffectItem effect)
        {
            SelleVan.Editing.TimelineHelper.Overwrite(effect);
        }
    }
}
