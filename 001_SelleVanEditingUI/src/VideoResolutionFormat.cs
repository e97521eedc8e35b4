/*
 * Pairs a VideoResolution with a SampleFormat and gives the pair value equality, so separate
 * instances with the same two values compare equal through Equals, == and hashing.
 */
using System;
using System.Collections.Generic;
using SelleVan.Common;

namespace SelleVan.EditingUI
{
    public sealed class VideoResolutionFormat
    {
        public VideoResolution Resolution { get; set; }

        public SampleFormat Format { get; set; }

        public VideoResolutionFormat(VideoResolution resolution, SampleFormat format)
        {
            this.Resolution = resolution;
            this.Format = format;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as VideoResolutionFormat);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Combines the two hashes with a 397 multiplier inside unchecked, so overflow
                // wraps instead of throwing. Both properties have public setters, so an instance
                // must not be changed while it is used as a hash key.
                return (EqualityComparer<VideoResolution>.Default.GetHashCode(Resolution) * 397)
                    ^ EqualityComparer<SampleFormat>.Default.GetHashCode(Format);
            }
        }

        public bool Equals(VideoResolutionFormat other)
        {
            if ((object)other == null)
            {
                return false;
            }
            if (ReferenceEquals(this, other))
            {
                return true;
            }
            if (GetType() != other.GetType())
            {
                return false;
            }
            return Resolution == other.Resolution && Format == other.Format;
        }

        public static bool operator ==(VideoResolutionFormat resolutionFormat1, VideoResolutionFormat resolutionFormat2)
        {
            // The reference check first makes two nulls equal, and a null against an instance is
            // unequal. The casts to object avoid calling this operator recursively.
            if (ReferenceEquals(resolutionFormat1, resolutionFormat2))
            {
                return true;
            }
            if ((object)resolutionFormat1 == null || (object)resolutionFormat2 == null)
            {
                return false;
            }
            return resolutionFormat1.Equals(resolutionFormat2);
        }

        public static bool operator !=(VideoResolutionFormat resolutionFormat1, VideoResolutionFormat resolutionFormat2)
        {
            return !(resolutionFormat1 == resolutionFormat2);
        }
    }
}
