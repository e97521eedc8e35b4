using System;
using System.Collections.Generic;
using System.Linq;
using Ellemex.Recode.CommonContracts.Encoding;
using Ellemex.Recode.JobManager;

namespace Ellemex.Recode.Helper
{
    /// <summary>
    /// A profile setting shown as a list: the values both the master profile and the encoder allow,
    /// and the selected one, which is written to the job's profile.
    /// </summary>
    public class ListPropertyPresenter<T> : NotifyPropertyBase
    {
        private readonly ProfileAttribute<T> _current;
        private readonly Action<object> _onChanged;

        private ListPropertyPresenter(ProfileAttribute<T> current, IEnumerable<T> items, Action<object> onChanged)
        {
            _current = current;
            _onChanged = onChanged;
            Items = items.ToList();
        }

        public List<T> Items { get; private set; }

        public T SelectedItem
        {
            get { return _current.ID; }
            set
            {
                if (EqualityComparer<T>.Default.Equals(_current.ID, value))
                {
                    return;
                }
                _current.ID = value;
                ReportPropertyChanged("SelectedItem");
                if (_onChanged != null)
                {
                    _onChanged(value);
                }
            }
        }

        /// <summary>
        /// The values of the master profile (all when it names none) that the encoder supports
        /// (all when it has no list).
        /// </summary>
        public static ListPropertyPresenter<T> Create(ProfileAttribute<T> master, ProfileAttribute<T> current, IEncoderProperty<T> encoderProperty, Action<object> onChanged)
        {
            IEnumerable<T> values = master != null && master.SupportedIDs.Count > 0 ? master.SupportedIDs : new List<T> { current.ID };
            if (encoderProperty != null && encoderProperty.IsSupported && encoderProperty.Restriction == PropertyRestriction.List)
            {
                values = values.Where(encoderProperty.SupportsValue);
            }
            return new ListPropertyPresenter<T>(current, values, onChanged);
        }
    }
}
