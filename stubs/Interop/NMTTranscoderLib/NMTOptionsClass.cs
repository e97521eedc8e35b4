// Stand-in for the NMTTranscoder COM options of a transcoder, item or run: the options offered, each found by its id; a value option is read as its value, a settable one is set through its property container.
namespace NMTTranscoderLib
{
    using System;
    using System.Collections.Generic;

    public class NMTOptionsClass : INMTranscoderOptions, INMProfilePropertyContainer
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();
        private readonly HashSet<string> _settable = new HashSet<string>();

        /// <summary>Raised with the option's id when a settable option is set.</summary>
        public event Action<string, object> OptionSet;

        /// <summary>Offers an option read as its value.</summary>
        public void OfferValue(string optionId, object value)
        {
            _values[optionId] = value;
        }

        /// <summary>Offers an option the caller sets.</summary>
        public void OfferSettable(string optionId)
        {
            _settable.Add(optionId);
        }

        public bool IsOptionSupported(string optionId)
        {
            return _settable.Contains(optionId) || _values.ContainsKey(optionId);
        }

        public object GetOption(string optionId)
        {
            if (_settable.Contains(optionId))
            {
                return this;
            }
            object value;
            _values.TryGetValue(optionId, out value);
            return value;
        }

        public bool get_IsPropertySupported(string propertyName)
        {
            return _settable.Contains(propertyName);
        }

        public bool get_IsPropertyReadOnly(string propertyName)
        {
            return false;
        }

        public object get_PropertyValue(string propertyName)
        {
            object value;
            _values.TryGetValue(propertyName, out value);
            return value;
        }

        public void set_PropertyValue(string propertyName, object value)
        {
            if (!_settable.Contains(propertyName))
            {
                return;
            }
            _values[propertyName] = value;
            if (OptionSet != null)
            {
                OptionSet(propertyName, value);
            }
        }

        public INMProfilePropertyValues get_CurrentValues(string propertyName)
        {
            return new NMTProfilePropertyValuesClass();
        }
    }
}
