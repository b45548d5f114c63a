/*
 * Helpers for looking up strings in the project's resources and for rounding or truncating a
 * double to a given number of significant digits, with default digit counts of four for plain and
 * calibration values.
 */
using System;
using System.Resources;
using CalibrationCaseCommon.Properties;

namespace CalibrationCaseCommon.Extensions
{
    public static class Extensions
    {
        public static readonly int ValueSignificantDigits = 4;
        public static readonly int CalibValueSignificantDigits = 4;

        /// <summary>
        /// Builds a new ResourceManager on each call and returns an empty string if the lookup
        /// throws.
        /// </summary>
        public static string GetResource(this string name)
        {
            try
            {
                return new ResourceManager(typeof(Resources)).GetString(name);
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        public static double RoundToSignificantDigits(this double d, int digits)
        {
            // Zero is returned at once because Log10(0) gives negative infinity.
            if (d.Equals(0)) return 0;
            // Scale is the count of integer digits: for 1234.56 it is 4, so with four digits
            // 0.123456 rounds to 0.1235 and the result rounds to 1235.
            var scale = Math.Floor(Math.Log10(Math.Abs(d))) + 1;
            var factor = Math.Pow(10, scale);
            var result = factor * Math.Round(d / factor, digits, MidpointRounding.AwayFromZero);
            if ((int)scale >= digits) return Math.Round(result, 0, MidpointRounding.AwayFromZero);    
            // Decimal places never exceed digits - 1, so 12.3456 keeps two and becomes 12.35.
            var decimals = digits - (int)scale > digits - 1 ? digits - 1 : digits - (int)scale;
            return Math.Round(result, decimals, MidpointRounding.AwayFromZero);
        }


        /// <summary>
        /// Округляет число до указанного количества значащих цифр с отсечением младших разрядов
        /// </summary>
        public static double TruncateToSignificantDigits(this double d, int digits)
        {
            if (d.Equals(0)) return 0;
            // For 1234.56 and four digits the factor is 1, giving 1234; for -0.98765 and two
            // digits it is 0.01, giving -0.98.
            var factor = Math.Pow(10, Math.Floor(Math.Log10(Math.Abs(d))) + 1 - digits);
            return factor * Math.Truncate(d / factor);
        }
    }
}
