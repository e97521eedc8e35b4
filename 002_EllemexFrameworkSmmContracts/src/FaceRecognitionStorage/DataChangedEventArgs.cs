/*
 * Event arguments that carry the media object IDs whose data changed; the given sequence is stored
 * as passed, without a copy or null check, and ChangedIds returns it.
 */
using System;
using System.Collections.Generic;

namespace Ellemex.Framework.SmmContracts.FaceRecognitionStorage
{
    public class DataChangedEventArgs : EventArgs
    {
        private IEnumerable<MediaObjectId> changedIds;

        public DataChangedEventArgs(IEnumerable<MediaObjectId> changedIds)
        {
            this.changedIds = changedIds;
        }

        public IEnumerable<MediaObjectId> ChangedIds
        {
            get
            {
                return this.changedIds;
            }
        }
    }
}
