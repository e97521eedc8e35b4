/*
 * Sets up encoders from a recode profile. A locked factory builds a DVD or file encoder, and
 * extension methods copy profile settings onto that encoder's properties through "set if
 * supported" calls: video format, frame rate, resolution, bitrate or VBR quality, aspect,
 * deinterlacing, codec tuning and per-stream audio. When the encoder rejects a format, channel
 * layout or similar value, several steps write the value in use back into the profile and raise a
 * property-changed notification. SetEncoderProperties is the main entry point; it runs
 * SetVideoFormat before SetVideoBitrate, then SetProfileAudioAttributes for each enabled audio
 * stream. Most steps catch and discard exceptions, so one failing property does not stop the ones
 * after it.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

using Ellemex.Framework.SmmBasics;
using Ellemex.Framework.SmmContracts;
using Ellemex.Recode.CommonContracts;
using Ellemex.Recode.CommonContracts.Encoding;
using Ellemex.Recode.Encoding;
using Ellemex.Recode.Encoding.PTT;
using Ellemex.Recode.JobManager;

namespace Ellemex.Recode.Encoding
{
  /// <summary>
  /// Holds no state except the creation lock; every other member acts only on the encoder, profile
  /// and media objects passed to it.
  /// </summary>
  public static class EncoderFactory
  {
    /// <summary>
    /// Shared by all CreateEncoder calls, so only one encoder is constructed at a time across
    /// threads.
    /// </summary>
    private static readonly object _createEncoderLocker = new object();

    /// <summary>
    /// A null ID means the attribute is unset: the encoder property is left unchanged and false is
    /// returned. Otherwise the result of SetValueIfSupported is returned.
    /// </summary>
    public static bool SetAttributeIfSupported(this IEncoderProperty<Int32> encoderProperty, ProfileAttribute<Int32?> attribute)
    {
      if (attribute.ID.HasValue)
      {
        return encoderProperty.SetValueIfSupported(attribute.ID.Value);
      }

      return false;
    }

    /// <summary>
    /// Double counterpart of the integer overload. The codec tuning block in SetEncoderProperties
    /// uses both overloads.
    /// </summary>
    public static bool SetAttributeIfSupported(this IEncoderProperty<Double> encoderProperty, ProfileAttribute<Double?> attribute)
    {
      if (attribute.ID.HasValue)
      {
        return encoderProperty.SetValueIfSupported(attribute.ID.Value);       
      }

      return false;
    }

    [SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope", Justification = "The encoder is disposed by the encoder container")]
    public static IEncoder CreateEncoder(RecodeBaseProfile baseProfile, int audioStreamCount = 1)
    {
      lock (_createEncoderLocker)
      {
        PttEncoder pttEncoder = null;

        if (baseProfile.VideoFormatID.ID == VideoEncoding.Dvd)
        {
          pttEncoder = new PttDvdEncoder(baseProfile);
        }
        else
        {
          pttEncoder = new PttFileEncoder(baseProfile, audioStreamCount);
        }

        return (pttEncoder != null && pttEncoder.Profile != null) ? pttEncoder : null;
      }
    }

    private static void SetAudioEncoding(this IAudioEncoder audioEncoder, ProfileAudioAttributes audioAttributes, IAudioStream audioStream)
    {
      try
      {
        // If the encoder rejects the profile's audio format, the encoder's current encoding is
        // copied into the profile and "AudioFormatID" is raised, so the profile shows the format
        // that will actually be produced.
        var encoding = audioEncoder.Encoding;
        if (!encoding.SetValueIfSupported(audioAttributes.AudioFormatID.ID))
        {
          audioAttributes.AudioFormatID.ID = encoding.Value;
          audioAttributes.OnPropertyChanged("AudioFormatID");
        }
      }
      catch (Exception ex)
      {
      }

      // This reads the format after any write-back above, so the passthrough flag matches the
      // encoder's real format. That is why this step must come second.
      var isPassthroughFormat = ProfileExtensions.PassThroughFormats.Contains(audioAttributes.AudioFormatID.ID);
      try
      {
        audioEncoder.Passthrough.SetValueIfSupported(isPassthroughFormat);
      }
      catch (Exception ex)
      { 
      }
    }

    private static void SetAudioChannels(this IAudioEncoder audioEncoder, RecodeBaseProfile masterProfile, ProfileAudioAttributes audioAttributes, IAudioStream audioStream)
    {
      try
      {
      // Resolves the requested layout against the source. OriginalFromMedia becomes a concrete
      // layout from the source channel count, clamped to the master profile's allowed range.
      // Counts 1, 2, 6 and 8 map to mono, stereo, 5.1 and 7.1; any other clamped count leaves
      // OriginalFromMedia in place.
      var audioChannel = audioAttributes.AudioChannelID.ID;

      if (audioStream != null)
      {
        if (audioChannel == AudioChannel.OriginalFromMedia)
        {
          var channels = masterProfile.Audio.AudioChannelID.GetValueWithinAllowedRange(audioStream.Channels);

          switch (channels)
          {
            case 1:
              audioChannel = AudioChannel.Mono;
              break;
            case 2:
              audioChannel = AudioChannel.Stereo;
              break;
            case 6:
              audioChannel = AudioChannel.Surround5_1;
              break;
            case 8:
              audioChannel = AudioChannel.Surround7_1;
              break;
          }
        }

          // Downgrades a layout whose integer value exceeds the source channel count to one
          // matching the source. For example, a 6-channel source with 7.1 requested becomes 5.1,
          // provided 7.1's value is above 6. A 6-channel source never matches the branches below.
          // Other counts, such as 4, keep the requested layout.
          if (audioStream.Channels < (int)audioChannel)
          {
            if (audioStream.Channels == 6)
            {
              audioChannel = AudioChannel.Surround5_1;
            }

            if (audioStream.Channels == 2)
            {
              audioChannel = AudioChannel.Stereo;
            }
            else if (audioStream.Channels == 1)
            {
              audioChannel = AudioChannel.Mono;
            }
          }
        }

      var encoderProperty = audioEncoder.Channels;
      // Runs only when the encoder rejects the layout and the property has no restriction. The
      // loop remembers the last value reached at or below the request, starting from Mono. At the
      // first value above the request it picks whichever of the two is closer, and the higher one
      // wins a tie. Example with integer values 2 and 8 around a request of 6: 8−6=2 is not
      // greater than 6−2=4, so 8 is chosen. If no value is above the request, the last value
      // visited is used.
      if (!encoderProperty.SetValueIfSupported(audioChannel) &&
          encoderProperty.Restriction == PropertyRestriction.None)
      {
        var newAudioChannel = AudioChannel.Mono;
        foreach (var supportedValue in encoderProperty.SupportedValues)
        {
          if ((int)supportedValue > (int)audioChannel)
          {
            newAudioChannel = (((int)supportedValue - (int)audioChannel) > ((int)audioChannel - (int)newAudioChannel))
                               ? newAudioChannel
                               : supportedValue;
            break;
          }

          newAudioChannel = supportedValue;
        }

        encoderProperty.SetValueIfSupported(newAudioChannel);
      }

      // The profile is updated only when it named a concrete layout; OriginalFromMedia is left as
      // is so it resolves again for each source. The value written back is the one resolved from
      // the source, not the fallback chosen above.
      if (audioAttributes.AudioChannelID.ID != AudioChannel.OriginalFromMedia
          && audioChannel != audioAttributes.AudioChannelID.ID)
      {
        audioAttributes.AudioChannelID.ID = audioChannel;
        audioAttributes.OnPropertyChanged("AudioChannelID");
      }
      }
      catch (Exception ex)
      {
      }
    }

    /// <summary>
    /// The order matters. SetAudioEncoding may change the format, and SetAudioChannels must run
    /// before the bitrate step, because the default bitrate depends on the channel value the
    /// encoder ended up with.
    /// </summary>
    public static void SetProfileAudioAttributes(this IAudioEncoder audioEncoder, RecodeBaseProfile masterProfile, ProfileAudioAttributes audioAttributes, IAudioStream audioStream)
    {
      ProfileExtensions.ValidateAudioPassthroughCodec(audioEncoder, masterProfile, audioAttributes, audioStream);

      SetAudioEncoding(audioEncoder, audioAttributes, audioStream);

      // Amp factor, quality and compression are stored in thousandths; for example, 1500 becomes
      // 1.5.
      audioEncoder.AmpFactor.SetValueIfSupported(audioAttributes.AmpFactor / 1000.0);
      try
      {
        audioEncoder.BitrateMode.SetValueIfSupported(audioAttributes.AudioBitRateModeID.ID);
      }
      catch (Exception ex)
      {
      }

      SetAudioChannels(audioEncoder, masterProfile, audioAttributes, audioStream);
      try
      {
        var sampleRate = audioAttributes.AudioSamplingRateID.ID;
        // IdenticalAsSource uses the source sample rate when a stream is given. Otherwise the
        // enum's integer value is passed, and the encoder picks its closest supported rate.
        var sampleRateAsInt = (sampleRate == AudioSamplingRate.IdenticalAsSource && audioStream != null)
                                ? audioStream.SampleRate
                                : (int)sampleRate;
        audioEncoder.SampleRate.SetBestMatchingSupportedValue(sampleRateAsInt);
    }
      catch (Exception ex)
      {
      }

      try
      {
        // Fallback used only when the source bitrate is not positive: 128 by default, 256 for 5.1
        // and 320 for 7.1. It is read from the encoder's channel value, not the profile's.
        var defaultBitRate = AudioBitRate.AbrBitRate128;
        if (audioEncoder.Channels.IsSupported)
        {
          if (audioEncoder.Channels.Value == AudioChannel.Surround5_1)
          {
            defaultBitRate = AudioBitRate.AbrBitRate256;
          }
          else if (audioEncoder.Channels.Value == AudioChannel.Surround7_1)
          {
            defaultBitRate = AudioBitRate.AbrBitRate320;
          }
        }

        var bitRate = audioAttributes.AudioBitRateID.ID;
        // A fixed profile bitrate is used directly. IdenticalAsSource takes the source bitrate, or
        // the fallback above, clamped to the master profile's allowed range; the encoder then
        // picks its closest supported value.
        var bitRateAsInt = bitRate != AudioBitRate.IdenticalAsSource
                             ? (int)bitRate
                             : masterProfile.Audio.AudioBitRateID.GetValueWithinAllowedRange((audioStream.BitRate > 0) ? audioStream.BitRate : (int)defaultBitRate);

        audioEncoder.Bitrate.SetBestMatchingSupportedValue(bitRateAsInt);
    }
      catch (Exception ex)
      {
      }

      try
      {
        audioEncoder.Quality.SetValueIfSupported(audioAttributes.AudioQuality / 1000.0);
    }
      catch (Exception ex)
      {
      }

      try
      {
        audioEncoder.Compression.SetValueIfSupported(audioAttributes.CompressionLevel / 1000.0); 
    }
      catch (Exception ex)
      {
      }

      // Unset or non-positive bits per sample default to 16 before the closest supported value is
      // chosen.
      var bitsPerSample = 16;
      if (audioAttributes.BitsPerSample.ID.HasValue && audioAttributes.BitsPerSample.ID.Value > 0)
      {
        bitsPerSample = audioAttributes.BitsPerSample.ID.Value;
      }

      try
      {
        audioEncoder.BitsPerSample.SetBestMatchingSupportedValue(bitsPerSample);
      }
      catch (Exception ex)
      {
      }
    }

    public static void SetEncodingPass(this IEncoder encoder, EncodingPassValues value)
    {
      try
      {
        // Any failure while setting the pass is discarded, so the caller carries on with the next
        // settings.
        encoder.Video.EncodingPass.SetValueIfSupported(value);
      }
      catch (Exception ex)
      {
      }
    }

    public static void SetVideoFormat(this IEncoder encoder, RecodeBaseProfile profile)
    {
      try
      {
        var encodingProperty = encoder.Video.Encoding;
        var supportedVideoEncodings = encodingProperty.SupportedValues.ToArray();
        // Falls back when the profile's format is missing from the supported list or is rejected.
        // The encoder's current value is kept if it is supported; otherwise the first supported
        // format is used. The profile is updated and notified, then the value is applied. With an
        // empty list nothing changes.
        if (!supportedVideoEncodings.Contains(profile.VideoFormatID.ID) ||
            !encodingProperty.SetValueIfSupported(profile.VideoFormatID.ID))
        {
          if (supportedVideoEncodings.Length > 0)
          {
            profile.VideoFormatID.ID = supportedVideoEncodings.Contains(encodingProperty.Value) ? encodingProperty.Value : supportedVideoEncodings[0];
            profile.OnPropertyChanged("VideoFormatID");
            encodingProperty.SetValueIfSupported(profile.VideoFormatID.ID);
          }
        }
      }
      catch (System.Exception ex)
      {
      }
    }

    public static void SetVideoBitrate(this IEncoder encoder, RecodeBaseProfile profile)
    {
      try
      {
        // Non-VBR path. The Quality output type converts the profile's quality through the master
        // profile's output type, or Film without a master profile. Other types, except
        // FitToCdSize, use a preset quality factor. FitToCdSize leaves the bitrate at 0, so no
        // bitrate is set here.
        if (profile.VideoBitRateModeID.ID != BitrateMode.Vbr)
        {
          var bitrate = 0;
          if (profile.OutputSizeTypeID.ID == OutputSizeTypes.Quality)
          {
            var masterProfile = RecodeJobManager.GetMasterProfile(profile);

            if (masterProfile != null)
            {
              bitrate = encoder.QualityValueToBitrate(profile.VideoQuality, masterProfile.OutputSizeTypeID.ID);
            }
            else
            {
              bitrate = encoder.QualityValueToBitrate(profile.VideoQuality, OutputSizeTypes.Film);
            }
          }
          else if (profile.OutputSizeTypeID.ID != OutputSizeTypes.FitToCdSize)
          {
            var qualityFactor = EncoderQuality.GetQualityFactorForQualityPreset(profile.VideoFormatID.ID,
                                                                                profile.OutputSizeTypeID.ID);
            bitrate = encoder.QualityFactorToBitrate(qualityFactor);
          }

          if (bitrate != 0)
          {
            var masterProfile = RecodeJobManager.GetMasterProfile(profile);
            var videoEncoding = profile.VideoFormatID.ID;
            if (masterProfile != null && masterProfile.HasBitrateLimitation(videoEncoding))
            {
              var bitrateLimitations = masterProfile.GetBitrateLimitation(videoEncoding);
              // Clamps the bitrate between the master profile's limits for this format, with Item1
              // as the lower bound and Item2 as the upper. Example: limits 1000..8000 and a
              // computed 9500 give 8000. The upper check runs second, so it wins if the limits are
              // inverted.
              if (bitrateLimitations.Item1 > bitrate)
              {
                bitrate = bitrateLimitations.Item1;
              }

              if (bitrateLimitations.Item2 < bitrate)
              {
                bitrate = bitrateLimitations.Item2;
              }
            }

            encoder.Video.Bitrate.SetBestMatchingSupportedValue(bitrate);
          }

          // Runs for every non-VBR type, including FitToCdSize.
          encoder.Video.Quality.SetAttributeIfSupported(profile.EncodingPrecisionID);
        }
        else
        {
          var vbrVideoQuality = 0.0;

          // VBR path. Quality comes from the profile for the Quality type; other size types map to
          // a preset level, and unknown types get Good.
          if (profile.OutputSizeTypeID.ID == OutputSizeTypes.Quality)
          {
            vbrVideoQuality = profile.VBRVideoQuality;
          }
          else
          {
            switch (profile.OutputSizeTypeID.ID)
            {
              case OutputSizeTypes.MinMovieSize:
                vbrVideoQuality = EncoderQuality.EncodingVBRQualityMap[EncoderQuality.QualityFactor.Low];
                break;
              case OutputSizeTypes.HighMovieSize:
                vbrVideoQuality = EncoderQuality.EncodingVBRQualityMap[EncoderQuality.QualityFactor.Moderate];
                break;
              case OutputSizeTypes.Film:
                vbrVideoQuality = EncoderQuality.EncodingVBRQualityMap[EncoderQuality.QualityFactor.Good];
                break;
              case OutputSizeTypes.MaxMovieSize:
                vbrVideoQuality = EncoderQuality.EncodingVBRQualityMap[EncoderQuality.QualityFactor.VeryGood];
                break;
              default:
                vbrVideoQuality = EncoderQuality.EncodingVBRQualityMap[EncoderQuality.QualityFactor.Good];
                break;
            }
          }

          encoder.Video.Quality.SetValueIfSupported(vbrVideoQuality);
        }
      }
      catch (System.Exception ex)
      {
       }
    }

    private static int GetSizeAtSelectedBitrate(EncoderContainer encoderContainer, int bitrate, IMediaSource mediaSource)
    {
      // Set bitrate of selected encoder to the bitrate that we are going to try.
      foreach (var encoder in encoderContainer.Encoders)
      {
        // Leaves every encoder at the tested bitrate; callers overwrite it afterwards.
        encoder.Video.Bitrate.SetValueIfSupported(bitrate);
      }

      // Internally this is the size calculation.
      mediaSource.UpdateEstimatedSize();

      // CompressedSize is divided by 1024 twice, and the integer division truncates.
      return (int)(mediaSource.CompressedSize / 1024 / 1024);
    }

    public static void SetFitToTargetBitrate(this EncoderContainer encoderContainer, int targetSize, IMediaSource mediaSource)
    {
      var bitrateProperty = encoderContainer.Default.Video.Bitrate;
      // Does nothing unless the bitrate is supported, has a range and is currently non-zero.
      if (!bitrateProperty.IsSupported || bitrateProperty.SupportedRange == null || bitrateProperty.Value == 0)
      {
        return ;
      }

      var minBitrate = bitrateProperty.SupportedRange.Min;
      var maxBitrate = bitrateProperty.SupportedRange.Max;
      var encodedSizeAtMinBitrate = 0;
      var encodedSizeAtMaxBitrate = 0;

      // Each measurement changes every encoder's bitrate and re-estimates the size, so the order
      // of these two calls only affects the intermediate state.
      encodedSizeAtMinBitrate = GetSizeAtSelectedBitrate(encoderContainer, minBitrate, mediaSource);
      encodedSizeAtMaxBitrate = GetSizeAtSelectedBitrate(encoderContainer, maxBitrate, mediaSource);

      // Clamps the target into the measurable size range. A target of 50 with sizes of 100 at min
      // and 900 at max becomes 100, which gives ratio 0 and the minimum bitrate.
      if (targetSize < encodedSizeAtMinBitrate)
      {
        targetSize = encodedSizeAtMinBitrate;
      }
      if (targetSize > encodedSizeAtMaxBitrate)
      {
        targetSize = encodedSizeAtMaxBitrate;
      }

      var step = bitrateProperty.SupportedRange.Step;
      // Linear interpolation of the target size between the sizes measured at the range ends.
      // Example: sizes 100 MB at min and 900 MB at max, target 300 MB, range 500..8500 gives ratio
      // 0.25 and bitrate 2500. If both measured sizes are equal, every bitrate gives that size,
      // so the ratio is 1 and the maximum bitrate is used.
      var ratio = (encodedSizeAtMaxBitrate == encodedSizeAtMinBitrate)
                    ? 1.0
                    : (double)(targetSize - encodedSizeAtMinBitrate) / (encodedSizeAtMaxBitrate - encodedSizeAtMinBitrate);
      var bitrate = (int)(ratio * (maxBitrate - minBitrate)) + minBitrate;
      // Rounds to the nearest multiple of the range step. With step 100, 2530 becomes
      // (2530+50)/100*100 = 2500, and 2550 becomes 2600.
      bitrate = (bitrate + step / 2) / step * step;

      foreach (var encoder in encoderContainer.Encoders)
      {
        encoder.Video.Bitrate.SetValueIfSupported(bitrate);
      }
    }

    public static void SetEncoderProperties(this IEncoder encoder, RecodeBaseProfile profile, IStreamContainer mediaItem, bool audioOnly = false)
    {
      // Fetched once and used for frame rate, resolution and audio clamping below.
      var masterProfile = RecodeJobManager.GetMasterProfile(profile);

      try
      {
        if (!audioOnly)
        {
          // Only FitToCdSize sets a target size, converting its value to bytes with long
          // arithmetic; 700 becomes 734003200. Every other type clears the target to 0.
          if (profile.OutputSizeTypeID.ID != OutputSizeTypes.FitToCdSize)
          {
            encoder.TargetSize.SetValueIfSupported(0);
          }
          else
          {
            encoder.TargetSize.SetValueIfSupported(profile.OutputFitToTargetSizeID.NumValue * 1024L * 1024L);
          }

          if (profile.VideoFormatID.ID != VideoEncoding.None)
          {
            // Find out the original media video stream
            IVideoStream mediaVideo = null;
            
            if (mediaItem != null)
            {
              // Takes the first video stream among all descendants; later steps use this stream as
              // the source.
              mediaVideo = mediaItem.Descendants().FirstOrDefault(o => o is IVideoStream) as IVideoStream;
            }

            // Must run before SetVideoBitrate, which reads VideoFormatID, because this call may
            // replace the format.
            encoder.SetVideoFormat(profile);

            try
            {
              // Profile frame rates are stored in thousandths; 25000 gives 25.0. OriginalFromMedia
              // uses the source rate, scaled to thousandths, clamped to the master range and
              // scaled back; for example, 29.97 passes as 29970. Without a video stream, the
              // entry's own numeric value is used and then clamped.
              var profileFrameRateAsDouble = (profile.FrameRateID.ID == FrameRate.OriginalFromMedia && mediaVideo != null)
                                               ? mediaVideo.FrameRate
                                               : profile.FrameRateID.NumValue / 1000.0;

              if (profile.FrameRateID.ID == FrameRate.OriginalFromMedia)
              {
                profileFrameRateAsDouble = masterProfile.FrameRateID.GetValueWithinAllowedRange((int)(1000 * profileFrameRateAsDouble)) / 1000.0;
              }

              encoder.Video.Framerate.SetBestMatchingSupportedValue(profileFrameRateAsDouble);
            }
            catch (Exception ex)
            {
            }

            try
            {
              if (mediaVideo != null)
              {
                // Resolution is set only when a source video stream exists; the item's rotation is
                // passed through as well.
                ResolutionHelper.SetCorrectedResolution(encoder, profile, masterProfile, mediaVideo, mediaItem.Rotate);
              }
            }
            catch (Exception ex)
            {
            }

            try
            {
              encoder.Video.BitrateMode.SetValueIfSupported(profile.VideoBitRateModeID.ID);
            }
            catch (Exception ex)
            {
            }

            // Bitrate and quality setting
            encoder.SetVideoBitrate(profile);

            try
            {
              // SourcePAR becomes SourcePARWithCropping when the item has a non-empty crop. A
              // rotation of 90 or 270 passes false as the second argument to SetAspectValue.
              var mediaCrop = mediaItem != null ? mediaItem.Crop : new CropRect();
              var isRotatedLeftOrRight = mediaItem != null ? mediaItem.Rotate == 90 || mediaItem.Rotate == 270 : false;
              var hasCropping = !mediaCrop.IsEmpty;
              var aspectSelection = profile.AspectRatioID.ID == AspectSelection.SourcePAR && hasCropping
                                      ? AspectSelection.SourcePARWithCropping
                                      : profile.AspectRatioID.ID;

              var pttAspectProperty = encoder.Video.AspectRatio as PttAspectProperty;
              var pttStreamContainer = mediaItem as PttFileStreamContainer;
              var aspectDar = 0.0;
              if (pttStreamContainer != null && pttStreamContainer.StreamMetaData != null)
              {
                aspectDar = pttStreamContainer.StreamMetaData.GetDouble(PropertyKeyFactory.Create(PredefinedPropertyKey.AspectRatio));
                pttStreamContainer.StreamMetaData.GetDimension(PropertyKeyFactory.Create(PredefinedPropertyKey.Resolution));
              }

              // The display aspect from stream metadata is pushed first, and only when it is
              // positive and the property is the PTT aspect type. Otherwise only the selection is
              // set.
              if (pttAspectProperty != null && aspectDar > 0.0)
              {
                pttAspectProperty.SetAspectValue(aspectDar, isRotatedLeftOrRight == false);
                pttAspectProperty.SetValueIfSupported(aspectSelection);
              }
              else
              {
                encoder.Video.AspectRatio.SetValueIfSupported(aspectSelection);
              }
            }
            catch (Exception ex)
            {
            }

          encoder.SetEncodingPass(profile.EncodingMethodID.ID);

          try
          {
            // AutoDetect sets frame-to-field deinterlacing and an interlaced signal only for an
            // interlaced source, and progressive otherwise. An explicit mode always marks the
            // signal interlaced, while None marks it progressive.
            if (profile.DeinterlaceID.ID == Deinterlacing.AutoDetect)
            {
              if (mediaVideo != null && mediaVideo.ScanType == VideoScanType.Interlaced)
              {
                encoder.Video.Deinterlacing.SetValueIfSupported(Deinterlacing.Frame2Field); // Porgressive is rendering twice original fram rate, timecode is also messed
                encoder.Video.SignalType.SetValueIfSupported(VideoSignalType.Interlaced);
              }
              else
              {
                encoder.Video.SignalType.SetValueIfSupported(VideoSignalType.Progressive);
              }
            }
            else if (profile.DeinterlaceID.ID != Deinterlacing.None)
            {
              encoder.Video.Deinterlacing.SetValueIfSupported(profile.DeinterlaceID.ID);
              encoder.Video.SignalType.SetValueIfSupported(VideoSignalType.Interlaced);
            }
            else
            {
              encoder.Video.SignalType.SetValueIfSupported(VideoSignalType.Progressive);
            }
          }
          catch (Exception ex)
          {
          }

          try
          {
            encoder.Video.ResizingMethod.SetValueIfSupported(profile.ResizingMethodID.ID);
          }
          catch (Exception ex)
          {
          }

          // Codec tuning applies only to this one encoder type string. Each attribute is applied
          // only when it is set, via the overloads above.
          if (encoder.EncoderType == "NMT.ProfileType.EllemexDigital.Generic..{3A1C53C4-A946-4218-939F-B744F03318F3}") /*EllemexDigital standard*/
          {
            try
            {
              SetMaxKeyframeInterval(encoder, profile);
              encoder.Video.MaxReferenceFrames.SetAttributeIfSupported(profile.MaxReferenceFrames);
              encoder.Video.UMotionVectors.SetAttributeIfSupported(profile.UMotionVectors);
              encoder.Video.Deblocking.SetAttributeIfSupported(profile.Deblocking);
              encoder.Video.DeblockingStrength.SetAttributeIfSupported(profile.DeblockingStrength);
              encoder.Video.FourMotionVectorsPM.SetAttributeIfSupported(profile.FourMotionVectorsPM);
              encoder.Video.BidirectPrediction.SetAttributeIfSupported(profile.BidirectPrediction);
              encoder.Video.MaxConsBFrames.SetAttributeIfSupported(profile.MaxConsBFrames);
              encoder.Video.Cabac.SetAttributeIfSupported(profile.Cabac);
              encoder.Video.WPrediction.SetAttributeIfSupported(profile.WPrediction);
              encoder.Video.InterlacedEnc.SetAttributeIfSupported(profile.InterlacedEnc);
              encoder.Video.QuaterPixelPrecision.SetAttributeIfSupported(profile.QuaterPixelPrecision);
              encoder.Video.GMotionCompensation.SetAttributeIfSupported(profile.GMotionCompensation);
              encoder.Video.Transform8x8.SetAttributeIfSupported(profile.Transform8x8);
              encoder.Video.PictureLevel.SetAttributeIfSupported(profile.PictureLevel);
              encoder.Video.MacroblockLevel.SetAttributeIfSupported(profile.MacroblockLevel);
            }
            catch (Exception ex)
            {
            }
          }
        }
      }

      // Runs even when audioOnly is true. Enabled audio streams are taken in Index order and
      // paired by position with encoder.Audio(0), Audio(1) and so on. A stream without profile
      // attributes, or with no matching encoder, is skipped but still uses up its index.
      var audioStreams = mediaItem.Descendants()
                          .Where(a => (a is IAudioStream) && a.Enabled)
                          .OrderBy(a => a.Index)
                          .Select(a => a as IAudioStream);

      var audioIndex = 0;
      foreach (var audioStream in audioStreams)
      {
        var audioEncoder = encoder.Audio(audioIndex++);
        var audioAttributes =
          (audioStream is IAudioStreamWithProfile) ? (audioStream as IAudioStreamWithProfile).AudioAttributes : null;

        if (audioEncoder != null && audioAttributes != null)
        {
          SetProfileAudioAttributes(audioEncoder, masterProfile, audioAttributes, audioStream);
        }
      }
    }
      catch (Exception ex)
    {
    }
  }

    private static void SetMaxKeyframeInterval(IEncoder encoder, RecodeBaseProfile profile)
    {
      var property = encoder.Video.MaxKeyframeInterval;
      // Unsupported or read-only intervals are left alone.
      if (!property.IsSupported || property.IsReadOnly)
      {
        return;
      }

      var value = 149;

      // An unset or zero interval is derived from the pixel count: 300 at or below 320×240, 30 at
      // or above 1280×720, and linear in between. Example: 640×480 = 307200 gives 300 −
      // 270×230400/844800 = 300 − 73 = 227.
      if (profile.MaxKeyframeInterval.ID == null || profile.MaxKeyframeInterval.ID == 0)
      {
        const int minResolution = 320 * 240;
        const int maxResolution = 1280 * 720;

        // Multiplying as long keeps large dimensions from overflowing the pixel count.
        var resolution = (long)profile.ResolutionX * (long)profile.ResolutionY;
        if (resolution <= minResolution)
        {
          value = 300;
        }
        else if (resolution >= maxResolution)
        {
          value = 30;
        }
        else
        {
          value = (int)(300 - (270 * (resolution - minResolution) / (maxResolution - minResolution)));
        }
    }
      else
      {
        // A non-zero profile value is used as given, without any resolution scaling.
        value = profile.MaxKeyframeInterval.ID.Value;
      }

      property.SetValueIfSupported(value);
    }
  }
}
