// Stand-in for the engine's profile attribute: one setting of a profile, its value (ID), its size or number (NumValue) and the values the profile allows.
using System.Collections.Generic;
using System.Linq;
using Ellemex.Recode.CommonContracts;

namespace Ellemex.Recode.JobManager
{
    public class ProfileAttribute<T>
    {
        private List<ProfileAttributeItem<T>> _supportedItems = new List<ProfileAttributeItem<T>>();
        private T _id;

        public ProfileAttribute()
        {
        }

        public ProfileAttribute(T id)
        {
            ID = id;
        }

        /// <summary>
        /// The value; one the profile lists brings its size or number along into NumValue (a
        /// custom value keeps the NumValue set with it).
        /// </summary>
        public T ID
        {
            get { return _id; }
            set
            {
                _id = value;
                ProfileAttributeItem<T> item = _supportedItems.FirstOrDefault(i => Equals(i.ID, value));
                if (item != null)
                {
                    NumValue = item.NumValue;
                }
            }
        }

        public int NumValue { get; set; }

        public RecodeLimitationState LicenseLim { get; set; }

        /// <summary>The values the profile allows for this setting.</summary>
        public List<ProfileAttributeItem<T>> SupportedItems
        {
            get { return _supportedItems; }
        }

        public List<T> SupportedIDs
        {
            get { return _supportedItems.Select(i => i.ID).ToList(); }
        }

        public void CopyFrom(ProfileAttribute<T> other)
        {
            if (other == null)
            {
                return;
            }
            ID = other.ID;
            NumValue = other.NumValue;
            LicenseLim = other.LicenseLim;
            _supportedItems = other._supportedItems.Select(i => new ProfileAttributeItem<T> { ID = i.ID, NumValue = i.NumValue, LicenseLim = i.LicenseLim }).ToList();
        }

        /// <summary>
        /// The allowed value (as a number: channels, bit rate, frame rate x 1000) nearest to the
        /// wanted one; the wanted one when the attribute allows no numeric value.
        /// </summary>
        public int GetValueWithinAllowedRange(int value)
        {
            List<int> allowed = new List<int>();
            foreach (ProfileAttributeItem<T> item in _supportedItems)
            {
                int number = System.Convert.ToInt32(item.ID, System.Globalization.CultureInfo.InvariantCulture);
                if (number > 1)
                {
                    allowed.Add(number);
                }
            }
            if (allowed.Count == 0)
            {
                return value;
            }
            return allowed.OrderBy(a => System.Math.Abs((long)a - value)).First();
        }

        /// <summary>
        /// Takes a value typed as text: an enum member's name or number, or a number (into
        /// NumValue for enum settings, whose custom value is a number).
        /// </summary>
        public void LoadFromString(string text)
        {
            System.Type type = System.Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            int number;
            if (type.IsEnum)
            {
                if (int.TryParse(text, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.CurrentCulture, out number))
                {
                    NumValue = number;
                    return;
                }
                try
                {
                    ID = (T)System.Enum.Parse(type, text, true);
                }
                catch (System.ArgumentException)
                {
                }
                return;
            }
            try
            {
                ID = (T)System.Convert.ChangeType(text, type, System.Globalization.CultureInfo.CurrentCulture);
            }
            catch (System.FormatException)
            {
            }
        }
    }
}
