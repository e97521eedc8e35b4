/*
 * Describes a thumbnail request: source ID, file modification time kept in UTC, requested sizes,
 * update and extraction modes, and a course value. The default constructor asks for one Small
 * thumbnail lazily and out of process; the others take these values from arguments or another
 * query, and ComSizes lets COM callers read and replace Sizes through a non-generic sequence.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.InteropServices;

namespace Ellemex.Framework.SmmContracts
{
    [ComVisible(true), Guid("6C744B05-B91D-4489-8C43-3EC58E2DFCD9"), ComDefaultInterface(typeof(IThumbnailQuery))]
    public class ThumbnailQuery : IThumbnailQuery
    {
        public ThumbnailQuery()
        {
            UpdateMode = GmdsUpdate.Lazy;
            ExtractionMode = ThumbnailExtraction.OutOfProcess;
            Course = GtnpCourse.None;
            Sizes = new[] { ThumbnailSize.Small };
        }

        public ThumbnailQuery(IMediaObjectId mediaObjectId, DateTime fileModificationTimeUtc, ThumbnailSize size,
             GmdsUpdate updateMode = GmdsUpdate.Lazy, ThumbnailExtraction extractionMode = ThumbnailExtraction.OutOfProcess)
        {
            SourceId = mediaObjectId;
            FileModificationTimeUtc = fileModificationTimeUtc;
            // Only Local times are converted; Utc and Unspecified values are kept as they are, and
            // a Local 14:00 at UTC+2 becomes 12:00 Utc.
            if (FileModificationTimeUtc.Kind == DateTimeKind.Local)
            {
                FileModificationTimeUtc = FileModificationTimeUtc.ToUniversalTime();
            }

            UpdateMode = updateMode;
            ExtractionMode = extractionMode;
            Course = GtnpCourse.None;
            Sizes = new[] { size };
        }

        public ThumbnailQuery(MediaObjectId mediaObjectId, DateTime fileModificationTimeUtc, ThumbnailSize[] sizes, GmdsUpdate updateMode,
            ThumbnailExtraction extractionMode = ThumbnailExtraction.OutOfProcess)
        {
            if (sizes == null)
            {
                throw new ArgumentNullException("sizes");
            }

            // Rejects duplicates: two equal entries make the distinct count one less than the
            // length.
            if (sizes.Distinct().Count() != sizes.Length)
            {
                throw new ArgumentException("Sizes must be distinct. They are not.", "sizes");
            }

            // Each entry must not be smaller than the next, so with the distinct check the sizes
            // strictly descend by enum value; an empty or one-entry array passes both checks.
            for (int i = 0; i < sizes.Length - 1; ++i)
            {
                if (sizes[i] < sizes[i + 1])
                {
                    throw new ArgumentException("Sizes must be ordered from large to small. They are not.", "sizes");
                }
            }

            SourceId = mediaObjectId;
            FileModificationTimeUtc = fileModificationTimeUtc;
            if (FileModificationTimeUtc.Kind == DateTimeKind.Local)
            {
                FileModificationTimeUtc = FileModificationTimeUtc.ToUniversalTime();
            }

            UpdateMode = updateMode;
            ExtractionMode = extractionMode;
            Course = GtnpCourse.None;
            // The caller's array is stored, not copied, so later edits to it show through Sizes.
            Sizes = sizes;
        }

        /// <summary>
        /// Copies every field but Sizes, which becomes the single given size; SourceId is shared,
        /// not cloned, and the time is copied without conversion.
        /// </summary>
        public ThumbnailQuery(ThumbnailQuery other, ThumbnailSize size)
        {
            if (other == null)
            {
                throw new ArgumentNullException("other");
            }

            SourceId = other.SourceId;
            FileModificationTimeUtc = other.FileModificationTimeUtc;
            UpdateMode = other.UpdateMode;
            ExtractionMode = other.ExtractionMode;
            Course = other.Course;
            Sizes = new[] { size };
        }

        public IMediaObjectId SourceId { get; set; }

        public IEnumerable<ThumbnailSize> Sizes { get; set; }

        public System.Collections.IEnumerable ComSizes
        {
            get
            {
                return Sizes;
            }
            set
            {
                // Null gives an empty list; each item is unboxed to ThumbnailSize, throwing
                // InvalidCastException if it cannot be, and no distinct or order check runs.
                var newSizes = new List<ThumbnailSize>();
                if (value != null)
                {
                    foreach (var item in value)
                    {
                        newSizes.Add((ThumbnailSize)item);
                    }
                }

                Sizes = newSizes;
            }
        }

        public ThumbnailSize FirstSize
        {
            // Throws InvalidOperationException when Sizes is empty.
            get { return Sizes.First(); }
        }

        public DateTime FileModificationTimeUtc { get; set; }

        public GmdsUpdate UpdateMode { get; set; }

        public ThumbnailExtraction ExtractionMode { get; set; }

        public GtnpCourse Course { get; set; }

        public override string ToString()
        {
            // Requires SourceId to be set; the default constructor leaves it null.
            return SourceId.ToString() + " " + Course.ToString();
        }
    }
}
