/*
 * Checks that text from a WPF binding parses as an integer between Min and Max, both bounds
 * included.
 */
using System.Globalization;
using System.Windows.Controls;

namespace SelleVan.EditingUI
{
    public class IntValidationRule : ValidationRule
    {
        private int _min;
        private int _max;

        public int Min
        {
            get { return _min; }
            set { _min = value; }
        }

        public int Max
        {
            get { return _max; }
            set { _max = value; }
        }

        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            int i;
            // Decimals such as "3.5", values beyond the int range, and null all fail TryParse and
            // report "Not a number."; the cultureInfo argument is not used.
            if (!int.TryParse((string)value, out i))
            {
                return new ValidationResult(false, "Not a number.");
            }

            // Min and Max both default to 0, so a rule with no range set accepts only "0".
            if (i < _min || i > _max)
            {
                string msg = string.Format("Must be between {0} and {1}.", _min, _max);
                return new ValidationResult(false, msg);
            }

            return new ValidationResult(true, null);
        }
    }
}
