/*
 * Checks that text from a WPF binding parses as a double between Min and Max, both bounds
 * included, and returns a failure message for display otherwise.
 */
using System.Globalization;
using System.Windows.Controls;

namespace SelleVan.EditingUI
{
    public class DoubleValidationRule : ValidationRule
    {
        private double _min;
        private double _max;

        public double Min
        {
            get { return _min; }
            set { _min = value; }
        }

        public double Max
        {
            get { return _max; }
            set { _max = value; }
        }

        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            double i;
            // Parses with the current thread culture, not the cultureInfo argument; null or
            // non-numeric text gives "Not a number."
            if (!double.TryParse((string)value, out i))
            {
                return new ValidationResult(false, "Not a number.");
            }

            // With Min 0 and Max 10, "10" passes and "10.5" fails.
            if (i < _min || i > _max)
            {
                string msg = string.Format("Must be between {0} and {1}.", _min, _max);
                return new ValidationResult(false, msg);
            }

            return new ValidationResult(true, null);
        }
    }
}
