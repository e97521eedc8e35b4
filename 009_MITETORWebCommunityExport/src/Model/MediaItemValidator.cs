/*
 * Marks each media item with the first rule it breaks for a given community: accepted media type
 * first, then maximum size, then maximum duration. Every item is reset to Unchecked before the
 * checks. Each check only touches items that are still Unchecked, so an item that is both too
 * large and too long ends as FileSizeTooLarge.
 */
using System.Collections.Generic;
using System.Linq;
using MITETOR.WebCommunity.Core.Interfaces;
using MITETOR.WebCommunity.Core.Model.Data;
using MITETOR.WebCommunity.Export.Model.Interfaces;

namespace MITETOR.WebCommunity.Export.Model
{
    public class MediaItemValidator : IMediaItemValidator
    {
        public void ValidateMediaItems(IList<IMediaItem> items, ICommunity community)
        {
            // An empty list is left untouched, including any existing results.
            if (items.Count == 0)
                return;

            (items as List<IMediaItem>).ForEach(item => item.Result = ResultType.Unchecked);

            ValidateMimeType(items, community);
            ValidateSize(items, community);
            ValidateDuration(items, community);
        }


        public bool IsReadyForUpload(IMediaItem mediaItem)
        {
            // Ready means only that no transcoding is pending; the validation results are not
            // consulted.
            return !mediaItem.NeedsTranscoding;
        }

        private void ValidateMimeType(IList<IMediaItem> items, ICommunity community)
        {
            var acceptedMimeTypes = community.AcceptedMediaTypes;
            // A missing or empty list of accepted types means any type is allowed.
            if (acceptedMimeTypes == null) return;
            if (acceptedMimeTypes.Count == 0) return;

            var itemsWithWrongMimetype = items.Where(item =>
            {
                if (item == null) return true;
                // Items without a MIME type are never marked as the wrong type.
                if (string.IsNullOrEmpty(item.MimeType)) return false;

                // A type mismatch is ignored when the item needs transcoding and the community
                // accepts some video type. For example, with accepted types {video/mp4}, an item
                // of type video/avi stays Unchecked if NeedsTranscoding is true and becomes
                // WrongMimeType if it is false.
                var needsTranscoding = !TreatNeedsTranscodingAsVideo(item, community) && !acceptedMimeTypes.Contains(item.MimeType);
                return item.Result == ResultType.Unchecked && needsTranscoding;
            }).ToList();

            itemsWithWrongMimetype.ForEach(item => item.Result = ResultType.WrongMimeType);
        }

        private bool TreatNeedsTranscodingAsVideo(IMediaItem item, ICommunity community)
        {
            // Matches case-insensitively on the substring "video" in any accepted type.
            var videoMimetype = community.AcceptedMediaTypes.ToList().Find(element => element.ToLower().Contains("video"));
            if (string.IsNullOrEmpty(videoMimetype)) return false;

            return item.NeedsTranscoding;
        }

        private void ValidateSize(IList<IMediaItem> items, ICommunity community)
        {
            // A limit of zero turns this check off; ValidateDuration treats its own limit the same
            // way.
            if (community.MaxAllowedSize == 0) return;

            var tooLargeItems = items.Where(item =>
            {
                if (item == null) return true;
                return item.Result == ResultType.Unchecked && item.Size > community.MaxAllowedSize;
            }).ToList();

            tooLargeItems.ForEach(item => item.Result = ResultType.FileSizeTooLarge);
        }

        private void ValidateDuration(IList<IMediaItem> items, ICommunity community)
        {
            if (community.MaxAllowedDuration == 0) return;

            var tooLongItems = items.Where(item =>
            {
                if (item == null) return true;
                return item.Result == ResultType.Unchecked && item.Duration > community.MaxAllowedDuration;
            }).ToList();

            tooLongItems.ForEach(item => item.Result = ResultType.DurationTooLong);
        }
    }
}
