/*
 * Checks that bound text has a length from Min to Max characters, both bounds included.
 */
using System;
using System.Globalization;
using System.Windows.Controls;

namespace SelleVan.EditingUI
{
    public class StringValidationRule : ValidationRule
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
            string text = (string)value;

            // A null value fails with "Not a string."; a value that is not a string throws at the
            // cast above instead.
            if (text == null)
            {
                return new ValidationResult(false, "Not a string.");
            }

            int len = text.Length;
            // Length counts UTF-16 code units; with Min 1 and Max 5, "" fails and "hello" passes.
            if (len < _min || len > _max)
            {
                string msg = string.Format("String Length must be between {0} and {1}.", _min, _max);
                return new ValidationResult(false, msg);
            }

            return new ValidationResult(true, null);
        }
    }
}
