/*
 * Gives PttTranscodingBase the items of a DVD copy job by overriding GetItemsForTranscoding, which
 * reads them from the job's PttDvdMediaSource.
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
    /// Copies a DVD: the disc's media source is the root, its titles are the items to transcode.
    /// </summary>
    public class DVDRipTask : PttTranscodingBase
    {
        public DVDRipTask(double progressRange, MediaContentJobVM jobViewModel)
            : base(progressRange, jobViewModel)
        {
        }

        protected override IEnumerable<IPttConfigurableItem> GetItemsForTranscoding(out INMTranscoderItemConfigurator pttRootConfigurator)
        {
            PttDvdMediaSource source = _jobViewModel.MediaSource as PttDvdMediaSource;
            // When the job's media source is not a PttDvdMediaSource, the root configurator is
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
