/*
 * Wraps a custom profile as a list entry whose delete command raises DeleteSelectedItemEvent with
 * the entry itself as sender, so a listener can reach the Profile through that sender; the entry
 * displays the profile's name.
 */
using System;
using Ellemex.Recode.Helper;
using Ellemex.Recode.JobManager;

namespace Ellemex.Recode.ViewModels
{
    /// <summary>
    /// A custom profile in the options' list; its delete button raises DeleteSelectedItemEvent.
    /// </summary>
    public class ProfileListItemWithDeleteButton
    {
        private RelayCommand _deleteCommand;

        public event EventHandler DeleteSelectedItemEvent;

        public RecodeBaseProfile Profile { get; set; }

        public RelayCommand DeleteCommand
        {
            get
            {
                // The command is created on first read and cached, so every read of the property
                // returns one command; the parameter is ignored.
                return _deleteCommand ?? (_deleteCommand = new RelayCommand(param =>
                {
                    // Copying the event to a local keeps the null check and the call on the same
                    // handler list, even if a handler unsubscribes in between.
                    EventHandler handler = DeleteSelectedItemEvent;
                    if (handler != null)
                    {
                        handler(this, EventArgs.Empty);
                    }
                }));
            }
        }

        public override string ToString()
        {
            // An entry without a profile shows an empty name instead of throwing.
            return Profile != null ? Profile.ProfileName : string.Empty;
        }
    }
}
