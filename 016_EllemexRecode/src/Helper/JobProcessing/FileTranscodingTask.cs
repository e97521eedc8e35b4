/*
 * Gives PttTranscodingBase the items of a file conversion job by overriding
 * GetItemsForTranscoding, which reads them from the job's PttFileMediaSource.
 */
using System.Collections.Generic;
using System.Linq;
using Ellemex.Recode.CommonContracts;
using Ellemex.Recode.Encoding;
using Ellemex.Recode.ViewModels;
using NMTTranscoderLib;

namespace Ellemex.Recode.Helper.JobProcessing
{
    /// <summary>
    /// Converts the media file of a job: the titles of the file's media source are the items to transcode.
    /// </summary>
    public class FileTranscodingTask : PttTranscodingBase
    {
        public FileTranscodingTask(double progressRange, MediaContentJobVM jobViewModel)
            : base(progressRange, jobViewModel)
        {
        }

        protected override IEnumerable<IPttConfigurableItem> GetItemsForTranscoding(out INMTranscoderItemConfigurator pttRootConfigurator)
        {
            PttFileMediaSource source = _jobViewModel.MediaSource as PttFileMediaSource;
            // When the job's media source is not a PttFileMediaSource, the root configurator is
            // null and there is nothing to transcode.
            if (source == null)
            {
                pttRootConfigurator = null;
                return Enumerable.Empty<IPttConfigurableItem>();
            }
            // Besides returning the titles, this sets the inherited _transcoder field to the
            // source's transcoder; ToList reads the titles only once.
            _transcoder = source.Transcoder;
            pttRootConfigurator = source.PttConfigurator;
            return _jobViewModel.MediaSource.MediaTitles(true).OfType<IPttConfigurableItem>().ToList();
        }
    }
}
