/*
 * Turns a job state, plus an optional progress text, into a localized display string for a
 * multi-binding.
 */
using System;
using System.Windows.Data;
using Ellemex.Recode.CommonContracts;
using Ellemex.Recode.JobManager;
using System.Globalization;
using Ellemex.Recode.ViewModels;
using Ellemex.Recode.Resources;

namespace Ellemex.Recode.Helper
{
    /// <summary>
    /// Converts a JobState enumeration value to GUI string.
    /// </summary>
    public class JobStateConverter : IMultiValueConverter
    {
        /// <summary>
        /// values[0] must hold a RecodeJobState. For InProgress, values[1] must also be a string or
        /// null; the other states ignore values[1].
        /// </summary>
        public object Convert(object[] values, Type targetType,
            object parameter, System.Globalization.CultureInfo culture)
        {
            switch((RecodeJobState)values[0])
            {
                case RecodeJobState.InQueue:
                    return StringLoader.Load("idsJobStateInQueue");
                case RecodeJobState.Done:
                    return StringLoader.Load("idsJobStateDone");
                case RecodeJobState.InProgress:
                    // Example: InProgress with "42%" returns "42%", while null or "" falls back to
                    // the localized in-progress label.
                    string progressText = (string)values[1];
                    if (!String.IsNullOrEmpty(progressText))
                    {
                        return progressText;
                    }
                    return StringLoader.Load("idsJobStateInProgress");
                case RecodeJobState.Paused:
                    return StringLoader.Load("idsJobStatePaused");
                case RecodeJobState.Failed:
                    return StringLoader.Load("idsJobStateFailed");
                case RecodeJobState.Draft:
                    return StringLoader.Load("idsJobStateDraft");
                case RecodeJobState.Stopped:
                    return StringLoader.Load("idsJobStateStopped");
                // Reuses the in-queue label, so this state looks the same as InQueue on screen.
                case RecodeJobState.WaitingForResourcesInQueue:
                    return StringLoader.Load("idsJobStateInQueue");
                // Any other state value yields an empty string rather than an error.
                default:
                    return "";
            }
        }

        /// <summary>
        /// One-way only; a binding that writes back to its source gets this exception.
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter,
            CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
