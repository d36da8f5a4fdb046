/*
 * Checks that a WPF binding value parses as an integer within the inclusive Min..Max range, and
 * returns a failed ValidationResult with a message when it does not.
 */
using System;
using System.Globalization;
using System.Windows.Controls;

namespace DradaFen
{
    public class MinMaxRule : ValidationRule
    {
        private int _min;
        private int _max;
        public MinMaxRule() { }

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
            int age = 0;

            try
            {
                // An empty string skips parsing and leaves age at 0, so it passes only when 0 lies
                // in Min..Max. A null or non-string value throws inside the try and is reported as
                // illegal characters.
                if (((string)value).Length > 0)
                    age = Int32.Parse((String)value);
            }
            catch (Exception e)
            {
                return new ValidationResult(false, "Illegal characters or " + e.Message);
            }

            if ((age < Min) || (age > Max))
            {
                return new ValidationResult(false,
                  "Please enter an age in the range: " + Min + " - " + Max + ".");
            }
            else
            {
                return new ValidationResult(true, null);
            }
        }
    }
}
