// Stand-in for the engine's profile: the output settings of a job (container, video and audio format, size, quality), saved to and read from XML.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Ellemex.Recode.CommonContracts;
using Ellemex.Recode.CommonContracts.Encoding;

namespace Ellemex.Recode.JobManager
{
    public class RecodeBaseProfile : INotifyPropertyChanged
    {
        public const string NodeName = "BaseProfile";

        public RecodeBaseProfile()
        {
            GUID = Guid.NewGuid().ToString();
            ProfileName = string.Empty;
            IsAvailable = true;
            // The standard quality (0.5 of the jobs' 0-to-1 scale), which a new job's profile
            // gives its job list's overall quality.
            VideoQuality = 0.5;
            SupportedMediaTypes = new List<MediaSourceType>();
            Audio = new ProfileAudioAttributes();
            OutputSizeTypeID = new ProfileAttribute<OutputSizeTypes>(OutputSizeTypes.Quality);
            VideoFormatID = new ProfileAttribute<VideoEncoding>();
            OutputFitToTargetSizeID = new ProfileEnumAttribute<OutputFitToTargetSize>(OutputFitToTargetSize.None);
            OutputSplitSizeID = new ProfileEnumAttribute<OutputSplitSize>(OutputSplitSize.Unknown);
            VideoBitRateModeID = new ProfileAttribute<BitrateMode>();
            ContainerID = new ProfileAttribute<ContainerFormats>();
            DeinterlaceID = new ProfileAttribute<Deinterlacing>();
            TargetTypeID = new ProfileAttribute<TargetType>();
            ResolutionID = new ProfileAttribute<CommonContracts.Encoding.Resolution>();
            FrameRateID = new ProfileAttribute<FrameRate>();
            AspectRatioID = new ProfileAttribute<AspectSelection>();
            ResizingMethodID = new ProfileAttribute<ResizingMethod>();
            EncodingMethodID = new ProfileAttribute<EncodingPassValues>();
            MaxKeyframeInterval = new ProfileAttribute<int?>();
            EncodingPrecisionID = new ProfileAttribute<double?>();
            MaxReferenceFrames = new ProfileAttribute<int?>();
            UMotionVectors = new ProfileAttribute<int?>();
            Deblocking = new ProfileAttribute<int?>();
            DeblockingStrength = new ProfileAttribute<int?>();
            FourMotionVectorsPM = new ProfileAttribute<int?>();
            BidirectPrediction = new ProfileAttribute<int?>();
            MaxConsBFrames = new ProfileAttribute<int?>();
            Cabac = new ProfileAttribute<int?>();
            WPrediction = new ProfileAttribute<int?>();
            InterlacedEnc = new ProfileAttribute<int?>();
            QuaterPixelPrecision = new ProfileAttribute<int?>();
            GMotionCompensation = new ProfileAttribute<int?>();
            Transform8x8 = new ProfileAttribute<int?>();
            PictureLevel = new ProfileAttribute<int?>();
            MacroblockLevel = new ProfileAttribute<int?>();
        }

        /// <summary>
        /// Reads a profile written by SaveToNode. A node it can't read (an unknown setting or value)
        /// is refused: the profile keeps its defaults, with no parent, and is not available.
        /// </summary>
        public RecodeBaseProfile(XElement node)
            : this()
        {
            try
            {
                GUID = (string)node.Attribute("GUID") ?? GUID;
                ParentGUID = (string)node.Attribute("ParentGUID");
                DeviceGUID = (string)node.Attribute("DeviceGUID");
                ProfileName = (string)node.Attribute("Name") ?? string.Empty;
                IsUserDefined = (bool?)node.Attribute("IsUserDefined") ?? false;
                VideoQuality = (double?)node.Attribute("VideoQuality") ?? 0.0;
                ResolutionX = (int?)node.Attribute("ResolutionX") ?? 0;
                ResolutionY = (int?)node.Attribute("ResolutionY") ?? 0;
                foreach (string mediaType in ((string)node.Attribute("SupportedMediaTypes") ?? string.Empty).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    SupportedMediaTypes.Add((MediaSourceType)Enum.Parse(typeof(MediaSourceType), mediaType));
                }
                foreach (XElement attribute in node.Elements("Attribute"))
                {
                    string name = (string)attribute.Attribute("Name");
                    PropertyInfo property = name == null ? null : FindAttributeProperty(this, name);
                    if (property == null)
                    {
                        throw new FormatException("Unknown profile setting " + name);
                    }
                    object target = property.GetValue(property.DeclaringType == typeof(ProfileAudioAttributes) ? (object)Audio : this, null);
                    SetAttribute(target, (string)attribute.Attribute("ID"), (int?)attribute.Attribute("NumValue") ?? 0, (string)attribute.Attribute("Supported"));
                }
            }
            catch (Exception ex)
            {
                if (!(ex is FormatException || ex is ArgumentException || ex is OverflowException))
                {
                    throw;
                }
                CopyFrom(new RecodeBaseProfile());
                IsAvailable = false;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public string GUID { get; set; }
        public string ParentGUID { get; set; }
        public string DeviceGUID { get; set; }
        public string ProfileName { get; set; }
        public bool IsUserDefined { get; set; }
        public bool IsAvailable { get; set; }
        public List<MediaSourceType> SupportedMediaTypes { get; set; }
        public double VideoQuality { get; set; }
        public double VBRVideoQuality { get; set; }
        public bool HasCustomVideoQuality { get; set; }
        public int ResolutionX { get; set; }
        public int ResolutionY { get; set; }
        public HardwareAccelerationMode HardwareAcceleration { get; set; }

        public ProfileAudioAttributes Audio { get; set; }
        public ProfileAttribute<OutputSizeTypes> OutputSizeTypeID { get; set; }
        public ProfileAttribute<VideoEncoding> VideoFormatID { get; set; }
        public ProfileEnumAttribute<OutputFitToTargetSize> OutputFitToTargetSizeID { get; set; }
        public ProfileEnumAttribute<OutputSplitSize> OutputSplitSizeID { get; set; }
        public ProfileAttribute<BitrateMode> VideoBitRateModeID { get; set; }
        public ProfileAttribute<ContainerFormats> ContainerID { get; set; }
        public ProfileAttribute<Deinterlacing> DeinterlaceID { get; set; }
        public ProfileAttribute<TargetType> TargetTypeID { get; set; }
        public ProfileAttribute<CommonContracts.Encoding.Resolution> ResolutionID { get; set; }
        public ProfileAttribute<FrameRate> FrameRateID { get; set; }
        public ProfileAttribute<AspectSelection> AspectRatioID { get; set; }
        public ProfileAttribute<ResizingMethod> ResizingMethodID { get; set; }
        public ProfileAttribute<EncodingPassValues> EncodingMethodID { get; set; }
        public ProfileAttribute<int?> MaxKeyframeInterval { get; set; }
        public ProfileAttribute<double?> EncodingPrecisionID { get; set; }
        public ProfileAttribute<int?> MaxReferenceFrames { get; set; }
        public ProfileAttribute<int?> UMotionVectors { get; set; }
        public ProfileAttribute<int?> Deblocking { get; set; }
        public ProfileAttribute<int?> DeblockingStrength { get; set; }
        public ProfileAttribute<int?> FourMotionVectorsPM { get; set; }
        public ProfileAttribute<int?> BidirectPrediction { get; set; }
        public ProfileAttribute<int?> MaxConsBFrames { get; set; }
        public ProfileAttribute<int?> Cabac { get; set; }
        public ProfileAttribute<int?> WPrediction { get; set; }
        public ProfileAttribute<int?> InterlacedEnc { get; set; }
        public ProfileAttribute<int?> QuaterPixelPrecision { get; set; }
        public ProfileAttribute<int?> GMotionCompensation { get; set; }
        public ProfileAttribute<int?> Transform8x8 { get; set; }
        public ProfileAttribute<int?> PictureLevel { get; set; }
        public ProfileAttribute<int?> MacroblockLevel { get; set; }

        /// <summary>The name shown: the profile name (profiles carry no translations here).</summary>
        public string LocalizedProfileName
        {
            get { return ProfileName; }
        }

        /// <summary>Profiles here carry no video bit rate limits.</summary>
        public bool HasBitrateLimitation(VideoEncoding encoding)
        {
            return false;
        }

        public Tuple<int, int> GetBitrateLimitation(VideoEncoding encoding)
        {
            return Tuple.Create(0, int.MaxValue);
        }

        /// <summary>
        /// Takes over the values of the other profile; the GUID only with retainGuid false. With
        /// notify, bindings are told that every property changed.
        /// </summary>
        public void CopyFrom(RecodeBaseProfile other, bool retainGuid = false, bool notify = false)
        {
            if (other == null)
            {
                return;
            }
            if (!retainGuid)
            {
                GUID = other.GUID;
            }
            ParentGUID = other.ParentGUID;
            DeviceGUID = other.DeviceGUID;
            ProfileName = other.ProfileName;
            IsUserDefined = other.IsUserDefined;
            IsAvailable = other.IsAvailable;
            SupportedMediaTypes = new List<MediaSourceType>(other.SupportedMediaTypes);
            VideoQuality = other.VideoQuality;
            VBRVideoQuality = other.VBRVideoQuality;
            HasCustomVideoQuality = other.HasCustomVideoQuality;
            ResolutionX = other.ResolutionX;
            ResolutionY = other.ResolutionY;
            HardwareAcceleration = other.HardwareAcceleration;
            Audio.CopyFrom(other.Audio);
            foreach (PropertyInfo property in AttributeProperties(typeof(RecodeBaseProfile)))
            {
                object mine = property.GetValue(this, null);
                mine.GetType().GetMethod("CopyFrom").Invoke(mine, new[] { property.GetValue(other, null) });
            }
            if (notify)
            {
                OnPropertyChanged(string.Empty);
            }
        }

        /// <summary>
        /// True when every setting (not the GUID or name) is the same.
        /// </summary>
        public bool IsEqualTo(RecodeBaseProfile other)
        {
            if (other == null)
            {
                return false;
            }
            XElement mine = SaveToNode();
            XElement theirs = other.SaveToNode();
            foreach (XElement node in new[] { mine, theirs })
            {
                node.SetAttributeValue("GUID", null);
                node.SetAttributeValue("Name", null);
            }
            return XNode.DeepEquals(mine, theirs);
        }

        /// <summary>
        /// Writes the profile as a BaseProfile element.
        /// </summary>
        public XElement SaveToNode()
        {
            XElement node = new XElement(NodeName,
                new XAttribute("GUID", GUID ?? string.Empty),
                new XAttribute("ParentGUID", ParentGUID ?? string.Empty),
                new XAttribute("DeviceGUID", DeviceGUID ?? string.Empty),
                new XAttribute("Name", ProfileName ?? string.Empty),
                new XAttribute("IsUserDefined", IsUserDefined),
                new XAttribute("VideoQuality", VideoQuality),
                new XAttribute("ResolutionX", ResolutionX),
                new XAttribute("ResolutionY", ResolutionY),
                new XAttribute("SupportedMediaTypes", string.Join(" ", SupportedMediaTypes)));
            foreach (PropertyInfo property in AttributeProperties(typeof(RecodeBaseProfile)).Concat(AttributeProperties(typeof(ProfileAudioAttributes))))
            {
                object attribute = property.GetValue(property.DeclaringType == typeof(ProfileAudioAttributes) ? (object)Audio : this, null);
                object id = attribute.GetType().GetProperty("ID").GetValue(attribute, null);
                IEnumerable<object> supported = ((System.Collections.IEnumerable)attribute.GetType().GetProperty("SupportedIDs").GetValue(attribute, null)).Cast<object>();
                node.Add(new XElement("Attribute",
                    new XAttribute("Name", property.Name),
                    new XAttribute("ID", id == null ? string.Empty : Convert.ToString(id, CultureInfo.InvariantCulture)),
                    new XAttribute("NumValue", attribute.GetType().GetProperty("NumValue").GetValue(attribute, null)),
                    supported.Any() ? new XAttribute("Supported", string.Join(" ", supported.Select(s => Convert.ToString(s, CultureInfo.InvariantCulture)))) : null));
            }
            return node;
        }

        public void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public override string ToString()
        {
            return ProfileName;
        }

        private static IEnumerable<PropertyInfo> AttributeProperties(Type type)
        {
            return type.GetProperties().Where(p => IsProfileAttribute(p.PropertyType));
        }

        private static bool IsProfileAttribute(Type type)
        {
            for (Type t = type; t != null; t = t.BaseType)
            {
                if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(ProfileAttribute<>))
                {
                    return true;
                }
            }
            return false;
        }

        private static PropertyInfo FindAttributeProperty(RecodeBaseProfile profile, string name)
        {
            return AttributeProperties(typeof(RecodeBaseProfile)).Concat(AttributeProperties(typeof(ProfileAudioAttributes))).FirstOrDefault(p => p.Name == name);
        }

        /// <summary>
        /// Sets the attribute's value and number, and the values the profile allows (their IDs
        /// apart by spaces), each an item whose licence state the licence gives.
        /// </summary>
        private static void SetAttribute(object attribute, string id, int numValue, string supported)
        {
            Type attributeType = attribute.GetType();
            while (attributeType.GetGenericTypeDefinition() != typeof(ProfileAttribute<>))
            {
                attributeType = attributeType.BaseType;
            }
            Type valueType = attributeType.GetGenericArguments()[0];
            attribute.GetType().GetProperty("ID").SetValue(attribute, ParseValue(valueType, id), null);
            attribute.GetType().GetProperty("NumValue").SetValue(attribute, numValue, null);
            System.Collections.IList items = (System.Collections.IList)attribute.GetType().GetProperty("SupportedItems").GetValue(attribute, null);
            MethodInfo create = typeof(ProfileAttributeItem<>).MakeGenericType(valueType).GetMethod("Create");
            foreach (string item in (supported ?? string.Empty).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
            {
                items.Add(create.Invoke(null, new[] { ParseValue(valueType, item) }));
            }
        }

        private static object ParseValue(Type valueType, string id)
        {
            Type plainType = Nullable.GetUnderlyingType(valueType) ?? valueType;
            if (string.IsNullOrEmpty(id))
            {
                return null;
            }
            return plainType.IsEnum ? Enum.Parse(plainType, id) : Convert.ChangeType(id, plainType, CultureInfo.InvariantCulture);
        }
    }
}
