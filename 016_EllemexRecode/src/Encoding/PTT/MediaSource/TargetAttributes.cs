/*
 * Snapshots the output audio settings of every enabled audio stream under a media source. For each
 * attribute, the profile's choice is used unless it is Unknown. In that case, the stream's own
 * value is snapped to the nearest member of the matching enum.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CC = Ellemex.Recode.CommonContracts;
using JM = Ellemex.Recode.JobManager;

namespace Ellemex.Recode.Encoding.PTT.MediaSource
{
    /// <summary>
    /// Resolves the settings once, at construction, so later profile changes are not reflected.
    /// </summary>
    public class AudioStreamAttributes
    {
        public AudioStreamAttributes(JM.IAudioStreamWithProfile stream)
        {
            var audioStream = stream as CC.IAudioStream;
            Encoding = (stream.AudioAttributes.AudioFormatID.ID == CC.Encoding.AudioEncoding.Unknown)
                    ? audioStream.Format
                    : stream.AudioAttributes.AudioFormatID.ID;
            BitRate = (stream.AudioAttributes.AudioBitRateID.ID == CC.Encoding.AudioBitRate.Unknown)
                ? GetNearestEnumValue<CC.Encoding.AudioBitRate>(audioStream.BitRate)
                : stream.AudioAttributes.AudioBitRateID.ID;
            BitRateMode = stream.AudioAttributes.AudioBitRateModeID.ID;
            Channels = (stream.AudioAttributes.AudioChannelID.ID == CC.Encoding.AudioChannel.Unknown)
                ? GetNearestEnumValue<CC.Encoding.AudioChannel>(audioStream.Channels)
                : stream.AudioAttributes.AudioChannelID.ID;
            SamplingRate = (stream.AudioAttributes.AudioSamplingRateID.ID == CC.Encoding.AudioSamplingRate.Unknown)
                ? GetNearestEnumValue<CC.Encoding.AudioSamplingRate>(audioStream.SampleRate)
                : stream.AudioAttributes.AudioSamplingRateID.ID;
        }

        public CommonContracts.Encoding.AudioEncoding Encoding { get; private set; }
        public CommonContracts.Encoding.AudioBitRate BitRate { get; private set; }
        public CommonContracts.Encoding.BitrateMode BitRateMode { get; private set; }
        public CommonContracts.Encoding.AudioChannel Channels { get; private set; }
        public CommonContracts.Encoding.AudioSamplingRate SamplingRate { get; private set; }

        /// <summary>
        /// Sorts all enum members by the absolute gap between their integer value and val, and
        /// takes the first. The sort is stable, so a tie goes to the member listed first by
        /// Enum.GetValues. For example, members at 128 and 192 with val 150 give gaps 22 and 42, so
        /// 128 is chosen. Unknown is a candidate too.
        /// </summary>
        private T GetNearestEnumValue<T>(int val)
        {
            return Enum.GetValues(typeof(T)).OfType<T>().OrderBy(n => Math.Abs(Convert.ToInt32(n) - val)).First();
        }
    }

    public class TargetAudioAttributes
    {
        private CommonContracts.IMediaSource _mediaSource;
        
        public TargetAudioAttributes(CommonContracts.IMediaSource mediaSource)
        {
            _mediaSource = mediaSource;
        }
        
        public IEnumerable<AudioStreamAttributes> AllAudioAttributes 
        { 
            get 
            {
                // Lazy: each enumeration walks the descendants again and builds new attribute
                // objects, so it reflects the current Enabled flags.
                return CC.IEnumerableItem.Descendants(_mediaSource).Where(i => i is JM.IAudioStreamWithProfile && i.Enabled).Select(i => new AudioStreamAttributes((JM.IAudioStreamWithProfile)i));
            }
        }
    }
}
