/*
 * Represents a media object ID as a folder number and a base name, written as "folder:base" with
 * an optional "wifi" prefix, and exposes it to COM through IMediaObjectId. The constructors reject
 * a colon in the base name so the written form has exactly one separator, and SetId parses that
 * form. ToString and both hashes are computed on first use under a lock on the instance and then
 * cached, with the hashes built from the ToString text. Equality compares folder, base name and
 * the wifi flag.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Text;

namespace Ellemex.Framework.SmmContracts
{
    [ComVisible(true), Guid("510F0929-2E03-4E7D-9BA6-E6A27B78D576"), ComDefaultInterface(typeof(IMediaObjectId))]
    public class MediaObjectId : IMediaObjectId, IEquatable<IMediaObjectId>
    {
        /// <summary>
        /// Split takes a char array and Contains a string, so the separator is kept in both forms.
        /// </summary>
        private static readonly char[] SeparatorCharAsArray = new[] { ':' };
        public static readonly string SeparatorCharAsString = new string(SeparatorCharAsArray);

        private string cachedString;
        public const char SeparatorChar = ':';
        private int fileStoreDistributionHash = 0;
        private long longHash = 0;

        public MediaObjectId()
        {
        }

        public MediaObjectId(long folderId, string baseName)
        {
            // Both checks throw ArgumentException, null included; a colon would give the written
            // form a second separator.
            if (baseName == null)
            {
                throw new ArgumentException("Base name is null", "baseName");
            }

            if (baseName.Contains(SeparatorCharAsString))
            {
                throw new ArgumentException("Base name contains a colon", "baseName");
            }

            FolderId = folderId;
            BaseName = baseName;
        }

        public MediaObjectId(long folderId, string baseName, bool isNewWifiDevice)
        {
            if (baseName == null)
            {
                throw new ArgumentException("Base name is null", "baseName");
            }

            if (baseName.Contains(SeparatorCharAsString))
            {
                throw new ArgumentException("Base name contains a colon", "baseName");
            }

            FolderId = folderId;
            BaseName = baseName;
            IsNewWifiDevice = isNewWifiDevice;
        }

        internal MediaObjectId(MediaObjectIdType idType, string baseName)
        {
            if (baseName == null)
            {
                throw new ArgumentException("Base name is null", "baseName");
            }

            if (baseName.Contains(SeparatorCharAsString))
            {
                throw new ArgumentException("Base name contains a colon", "baseName");
            }

            // The kind's enum value becomes the folder number.
            FolderId = (int)idType;
            BaseName = baseName;
        }

        public MediaObjectId(string serializedId)
        {
            SetId(serializedId);
        }

        public void SetId(string serializedId)
        {
            // Throws ArgumentNullException for null or empty text and ArgumentException unless
            // there is exactly one colon; long.Parse throws for a non-numeric folder. For example
            // "12:photo.jpg" gives FolderId 12 and BaseName "photo.jpg", and "12:" gives an empty
            // BaseName.
            if (String.IsNullOrEmpty(serializedId))
            {
                throw new ArgumentNullException("serializedId");
            }
            string[] parts = serializedId.Split(SeparatorCharAsArray);
            if (parts.Length != 2)
            {
                throw new ArgumentException("Separator not found", "serializedId");
            }

            FolderId = long.Parse(parts[0], System.Globalization.CultureInfo.InvariantCulture);
            BaseName = parts[1];
        }

        public override string ToString()
        {
            lock (this)
            {
                // Built once; later changes to FolderId or BaseName are not reflected in the
                // cached text.
                if (cachedString == null)
                {
                    // FolderId 12 with BaseName "a.jpg" gives "12:a.jpg", or "wifi12:a.jpg" when
                    // IsNewWifiDevice is set.
                    StringBuilder ret = new StringBuilder(10 + BaseName.Length);
                    if (IsNewWifiDevice)
                    {
                        ret.Append("wifi");
                    }

                    ret.Append(FolderId);
                    ret.Append(SeparatorChar);
                    ret.Append(BaseName);
                    cachedString = ret.ToString();
                }
            }

            return cachedString;
        }

        public string BaseName { get; protected set; }

        public long FolderId { get; protected set; }

        public bool IsNewWifiDevice { get; protected set; }

        public bool IsEllemexConnectFileId
        {
            get
            {
                return FolderId == (long)MediaObjectIdType.EllemexConnectFileId;
            }
        }

        public bool Equals(IMediaObjectId other)
        {
            if (other == null)
            {
                return false;
            }

            return FolderId == other.FolderId &&
                BaseName == other.BaseName &&
                IsNewWifiDevice == other.IsNewWifiDevice;
        }

        public override bool Equals(object obj)
        {
            // Any object that is not an IMediaObjectId becomes null through the cast and compares
            // unequal.
            return Equals(obj as IMediaObjectId);
        }

        public override int GetHashCode()
        {
            // The wifi flag is left out, which still fits equality: equal IDs share folder and
            // name and so get equal hashes.
            return FolderId.GetHashCode() + BaseName.GetHashCode();
        }

        public int FileStoreDistributionHash
        {
            get
            {
                lock (this)
                {
                    if (fileStoreDistributionHash == 0)
                    {
                        // This is an implementation of the DJB hash function which computes the distribution hash of the object
                        // id.
                        string id = ToString();
                        // Starts at the length and does hash*33 + c per character in 32-bit
                        // arithmetic, wrapping on overflow when unchecked; "1:a" gives
                        // 3*33+49=148, 148*33+58=4942, 4942*33+97=163183.
                        int hash = id.Length;
                        for (int i = 0; i < id.Length; i++)
                        {
                            hash = ((hash << 5) + hash) + id[i];
                        }

                        // Zero means not yet computed, so a computed zero is stored as 1 to stop
                        // it being recomputed on every call.
                        if (hash == 0)
                        {
                            hash = 1;
                        }

                        fileStoreDistributionHash = hash;
                    }
                }

                return fileStoreDistributionHash;
            }
        }

        /// <summary>
        /// Same hash accumulated in a long, so it wraps much later; for short texts such as "1:a"
        /// both give 163183.
        /// </summary>
        [SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "long")]
        public long LongHash
        {
            get
            {
                lock (this)
                {
                    if (longHash == 0)
                    {
                        string id = ToString();
                        long hash = id.Length;
                        for (int i = 0; i < id.Length; i++)
                        {
                            hash = ((hash << 5) + hash) + id[i];
                        }

                        if (longHash == 0)
                        {
                            longHash = 1;
                        }

                        longHash = hash;
                    }
                }

                return longHash;
            }
        }
    }
}
