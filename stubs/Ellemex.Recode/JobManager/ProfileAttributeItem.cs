// Stand-in for the engine's profile attribute value: one value a profile setting allows, with its number and licence state.
using Ellemex.Recode.CommonContracts;

namespace Ellemex.Recode.JobManager
{
    public class ProfileAttributeItem<T>
    {
        public T ID { get; set; }
        public int NumValue { get; set; }
        public RecodeLimitationState LicenseLim { get; set; }

        /// <summary>True when the licence does not allow the value.</summary>
        public bool IsBlocked
        {
            get { return LicenseLim == RecodeLimitationState.NotAllowedError || LicenseLim == RecodeLimitationState.Disabled; }
        }

        /// <summary>The text shown for the value (the value's name when none is set).</summary>
        public string Caption
        {
            get { return _caption ?? ToString(); }
            set { _caption = value; }
        }

        private string _caption;

        /// <summary>
        /// An item of the value, allowed only when a licence is installed.
        /// </summary>
        public static ProfileAttributeItem<T> Create(T id)
        {
            return new ProfileAttributeItem<T>
            {
                ID = id,
                NumValue = System.Convert.ToInt32(id, System.Globalization.CultureInfo.InvariantCulture),
                LicenseLim = Ellemex.License.License.IsValid ? RecodeLimitationState.Granted : RecodeLimitationState.NotAllowedError,
            };
        }

        public override string ToString()
        {
            return ID == null ? string.Empty : ID.ToString();
        }
    }
}
