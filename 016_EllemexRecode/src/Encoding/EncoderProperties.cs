/*
 * Wraps transcoder profile properties as typed values that are checked before they are written.
 * The generic base decides whether a value is allowed from a restriction kind plus a discrete
 * list. The PTT subclass backs Value with a named property in a COM property container. It reads
 * the container's constraint data once, on the first access to Restriction, SupportedRange or
 * SupportedValues, and caches it for the object's lifetime. The video-encoding subclasses map the
 * container's encoding strings to VideoEncoding through one shared converter. The MP4 and MKV
 * variants also write a profile id and the hardware-acceleration mode to the general container
 * before they write the encoding.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Ellemex.Recode.CommonContracts.Encoding;
using NMTTranscoderLib;
using System;
using System.Linq;

namespace Ellemex.Recode.Encoding
{

    /// <summary>
    /// Base for typed encoder properties. Subclasses supply storage for Value and the constraint
    /// data, and this class turns that data into the SupportsValue and SetValueIfSupported checks.
    /// </summary>
    public abstract class EncoderPropertyBase<T> : IEncoderProperty<T>
    {
        public abstract T Value { get; set; }
        public abstract SupportedValueRange<T> SupportedRange { get; }
        public abstract IEnumerable<T> SupportedValues { get; }
        
        public override string ToString()
        {
            return Value.ToString();
        }

        /// <summary>
        /// Free accepts any value. Discrete accepts a value only when Equals matches one entry of
        /// SupportedValues. Range and any other kind fall through to false, because SupportedRange
        /// is not consulted here.
        /// </summary>
        public virtual bool SupportsValue(T value)
        {
            var restriction = Restriction;
            if (restriction == PropertyRestriction.Free)
                return true;
            if (restriction == PropertyRestriction.Discrete)
                foreach (var val in SupportedValues)
                    if (val.Equals(value))
                        return true;

            return false;
        }

        /// <summary>
        /// Returns false without touching an unsupported property. Writes only when SupportsValue
        /// agrees, and returns the result of that check.
        /// </summary>
        public virtual bool SetValueIfSupported(T value)
        {
            if (!IsSupported)
                return false;

            // Static object.Equals also handles a null T. When the value already matches, it
            // reports success without a write, even if the value would not pass SupportsValue.
            if (Equals(value, Value))
                return true;

            var supported = SupportsValue(value);
            if (supported)
                this.Value = value;
            return supported;
        }

        /// <summary>
        /// Set by subclasses, for example from the container at construction or when an unknown
        /// restriction kind is read.
        /// </summary>
        public virtual bool IsSupported { get; protected set; }
        public bool IsReadOnly { get; protected set; }
        public virtual PropertyRestriction Restriction { get; protected set; }
    }
}

namespace Ellemex.Recode.Encoding.PTT
{

    /// <summary>
    /// Adapts one named property of an INMProfilePropertyContainer. Convert and ConvertBack
    /// translate between the container's raw object values and T.
    /// </summary>
    public class PttEncoderProperty<T> : EncoderPropertyBase<T>
    {
        protected string _propName;
        /// <summary>
        /// Stays null until the first RefreshCurrentValues call and is never reset, so later
        /// changes to the container's constraints are not seen.
        /// </summary>
        protected CurrentCache<T> _currentValues;
        protected NMTTranscoderLib.INMProfilePropertyContainer _container;

        /// <summary>
        /// The default is a plain cast. It throws InvalidCastException when the boxed container
        /// value is not exactly a T.
        /// </summary>
        protected virtual T Convert(object value)
        {
            return (T)value;
        }

        protected virtual object ConvertBack(T value)
        {
            return value;
        }

        /// <summary>
        /// Fills the cache only once. An unsupported property gets an empty cache with default
        /// fields, so SupportedValues and SupportedRange come back unset.
        /// </summary>
        private void RefreshCurrentValues()
        {
            if (_currentValues == null)
            {
                _currentValues = new CurrentCache<T>();
                if (IsSupported)
                {
                    var currentValues = _container.get_CurrentValues(_propName);
                    switch (currentValues.RestrictionType)
                    {
                        // List restriction: each container entry goes through Convert. A null
                        // ValueList leaves an empty but non-null list.
                        case "RestrictionType.List":
                            _currentValues.Restriction = PropertyRestriction.Discrete;
                            _currentValues.SupportedValues = new List<T>();
                            if (null != currentValues.ValueList)
                            {
                                for (int i = 0; i < currentValues.ValueList.Count; i++)
                                {
                                    _currentValues.SupportedValues.Add(Convert(currentValues.ValueList.get_ValueByIndex(i)));
                                }
                            }
                            break;
                        case "RestrictionType.Range":
                            _currentValues.Restriction = PropertyRestriction.Range;
                            // Min, Max and Alignment are all converted with the same Convert used
                            // for values.
                            _currentValues.SupportedRange = new SupportedValueRange<T>(Convert(currentValues.Min), Convert(currentValues.Max), 
                                                                                       Convert(currentValues.Alignment));
                            break;
                        case "RestrictionType.Infinite":
                            _currentValues.Restriction = PropertyRestriction.Free;
                            break;

                        // An unrecognised restriction string also clears IsSupported. From then
                        // on, Value reads return default(T) and writes are skipped.
                        default:
                            _currentValues.Restriction = PropertyRestriction.Free;
                            IsSupported = false;
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// The read-only flag is only queried for supported properties, so an unsupported one
        /// always reports IsReadOnly false.
        /// </summary>
        public PttEncoderProperty(NMTTranscoderLib.INMProfilePropertyContainer container, string propertyName)
        {
            this._propName = propertyName;
            this._container = container;
            IsSupported = _container.get_IsPropertySupported(_propName);
            IsReadOnly = IsSupported && _container.get_IsPropertyReadOnly(_propName);
        }

        public override T Value
        {
            get
            {
                T value = default(T);
                // Only COMException is caught and logged, and the caller then gets default(T).
                // Conversion errors still propagate.
                try { if (IsSupported) value = Convert(_container.get_PropertyValue(_propName)); }
                catch (COMException)
                {
                    Framework.Toolkit.Logger.Error("COM Error --> Could not retrieve Value for propname: " + _propName.ToString());
                }
                return value;
            }
            set
            {
                // Writes to an unsupported or read-only property are silently dropped. COM errors
                // here are not caught.
                if (IsSupported && !IsReadOnly) _container.set_PropertyValue(_propName, ConvertBack(value));
            }
        }

        public override PropertyRestriction Restriction
        {
            get
            {
                RefreshCurrentValues();
                return _currentValues.Restriction;
            }
        }

        public override SupportedValueRange<T> SupportedRange
        {
            get
            {
                RefreshCurrentValues();
                return _currentValues.SupportedRange;
            }
        }

        public override IEnumerable<T> SupportedValues
        {
            get
            {
                RefreshCurrentValues();
                return _currentValues.SupportedValues;
            }
        }

    }

    /// <summary>
    /// Exposes the container's video encoding string as a VideoEncoding. It keeps the property
    /// wrapper so it can reach the general container.
    /// </summary>
    class PttEncoderVideoEncodingProperty : PttEncoderProperty<VideoEncoding>
    {
        protected PttProfilePropertyWrapper _propertyWrapper;
        /// <summary>
        /// Static, so every instance shares one mapping between the container's encoding strings
        /// and the enum values listed.
        /// </summary>
        protected static PropertyConverter<string, VideoEncoding> _converter = new PropertyConverter<string, VideoEncoding>("", VideoEncoding.Unknown)
            {
                {"Encoding.Video.H263", VideoEncoding.H263},
                {"Encoding.Video.Avc", VideoEncoding.AVC},
                {"Encoding.Video.Mpeg2", VideoEncoding.Mpeg2},
                {"Encoding.Video.Mpeg4", VideoEncoding.Mpeg4},
                {"Encoding.Video.Wmv9.AdvancedProfile.VC-1", VideoEncoding.WMV},
                {"Encoding.Video.Wmv9.MainProfile", VideoEncoding.WMV9Main}
            };

        protected override VideoEncoding Convert(object value)
        {
            return _converter.Convert(value);
        }

        protected override object ConvertBack(VideoEncoding value)
        {
            return _converter.ConvertBack(value);
        }

        /// <summary>
        /// Each access wraps the general container's NDProfileType property anew. The setter
        /// ignores null or empty input and swallows any exception from the write.
        /// </summary>
        public string NDProfileGUID
        {
            get
            {
                PttEncoderProperty<string> ndProfileTypeProp = new PttEncoderProperty<string>(_propertyWrapper.GeneralPropertyContainer, "NMT.GeneralProperty.NDProfileType");
                return ndProfileTypeProp == null ? string.Empty : ndProfileTypeProp.Value;
            }
            set
            {
                if (!string.IsNullOrEmpty(value))
                {
                    try
                    {
                        PttEncoderProperty<string> ndProfileTypeProp = new PttEncoderProperty<string>(_propertyWrapper.GeneralPropertyContainer, "NMT.GeneralProperty.NDProfileType");
                        if (ndProfileTypeProp != null)
                            ndProfileTypeProp.SetValueIfSupported(value);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        public PttEncoderVideoEncodingProperty(PttProfilePropertyWrapper propertyWrapper)
            : base(propertyWrapper.VideoPropertyContainer, "NMT.VideoProperty.Encoding")
        {
            _propertyWrapper = propertyWrapper;
        }
    }

    /// <summary>
    /// Encoding property for MP4 output. Setting it also selects a matching profile id and keeps
    /// the base profile's hardware-acceleration mode.
    /// </summary>
    class PttMp4VideoEncodingProperty : PttEncoderVideoEncodingProperty
    {
        PttEncoder _encoder;


        public PttMp4VideoEncodingProperty(PttProfilePropertyWrapper propertyWrapper, PttEncoder encoder)
            : base(propertyWrapper)
        {
            _encoder = encoder;
            Restriction = PropertyRestriction.Discrete;
        }

        public override VideoEncoding Value
        {
            get
            {
                return base.Value;
            }
            set
            {
                // Order matters: first the profile id derived from the new encoding and the
                // encoder's base profile, then the acceleration mode, and the encoding itself
                // last.
                NDProfileGUID = NDGuids.GetMp4GUID(value, this._encoder.BaseProfile);

                // Set HWA. By default the HWA mode is always set to none. This causes some troubles
                // with the MPE switch logic. For example:
                // If we do have an AVC->MPE4/NRO HW path and change from MPEG2 to AVC HW encoding the HW path is also suggested 
                // (e.g. with a HD->SD conversion) but not used because the PTT selects the default profile (MPEG2) returned from the settings and not
                // the user defined as it should be. As a result we will have an unsupported combination: e.g. HWMPEG2 + SW bitrate mode for MPEG2.
                // --> Don't override the HW Acceleration in the profile, but keep it instead:
                var hwa = this._encoder.BaseProfile.HardwareAcceleration;
                // SetValueIfSupported leaves the mode untouched if the general container does not
                // allow it.
                var property = PttEncoderPropertyFactory.CreateHWAModeProperty(_propertyWrapper.GeneralPropertyContainer);
                property.SetValueIfSupported(hwa);

                base.Value = value;
            }
        }

        /// <summary>
        /// Unlike the base version, this one has no shortcut for an unchanged value. Re-setting the
        /// same encoding still reapplies the profile id and the acceleration mode.
        /// </summary>
        public override bool SetValueIfSupported(VideoEncoding value)
        {
            if (!IsSupported)
                return false;

            var supported = SupportsValue(value);
            if (supported)
                this.Value = value;
            return supported;
        }

        /// <summary>
        /// A fixed pair that replaces the container's list for the discrete check in SupportsValue.
        /// </summary>
        public override IEnumerable<VideoEncoding> SupportedValues
        {
            get
            {
                yield return VideoEncoding.AVC;
                yield return VideoEncoding.Mpeg4;
            }
        }
    }

    /// <summary>
    /// MKV output reuses the MP4 behaviour unchanged.
    /// </summary>
    class PttMkvVideoEncodingProperty : PttMp4VideoEncodingProperty
    {
        public PttMkvVideoEncodingProperty(PttProfilePropertyWrapper propertyWrapper, PttEncoder encoder)
            : base(propertyWrapper, encoder)
        {

        }
    }
}
