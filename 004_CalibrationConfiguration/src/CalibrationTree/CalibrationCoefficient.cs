/*
 * Holds one calibration coefficient with its nominal minimum and maximum, an allowed error, and an
 * access rule, and judges a measured Value against them. Bounds and error are stored as objects
 * and are reparsed from their text on every access, with commas turned into dots and the invariant
 * culture applied. MinLimitValue and MaxLimitValue widen the bounds by the error. IsError checks
 * that Value lies strictly between the widened bounds, and CalculatedError gives the relative
 * deviation from one nominal bound. Value must be set before any of these checks are read.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using Calibration.Configuration.CalibrationTree.Base;

namespace Calibration.Configuration.CalibrationTree
{
    [Serializable]
    [DataContract]
    public class CalibrationCoefficient : Parameter
    {
        [DataMember(Name = "name", IsRequired = true)]
        public string Name { get; set; }

        [DataMember(Name = "minValue", IsRequired = true)]
        public object MinValue { get; set; }

        [DataMember(Name = "maxValue", IsRequired = true)]
        public object MaxValue { get; set; }

        [DataMember(Name = "error", IsRequired = true)]
        public object Error { get; set; }

        [DataMember(Name = "accessRule", IsRequired = true)]
        public IAccessRule AccessRule { get; set; }

        /// <summary>
        /// XValue, YValue and WasSet are not data members, so they hold runtime state only.
        /// </summary>
        public double XValue { get; set; }

        public double YValue { get; set; }

        public bool WasSet { get; set; }

        /// <summary>
        /// Widens MinValue downward by Error. When Error has no '%', it is an absolute amount, so
        /// MinValue 10 with Error "0,5" gives 9.5.
        /// </summary>
        internal double MinLimitValue
        {
            get
            {
                if (!Error.ToString().Contains('%'))
                {
                    return double.Parse(MinValue.ToString().Replace(',', '.'), CultureInfo.InvariantCulture) -
                           double.Parse(Error.ToString().Replace(',', '.'), CultureInfo.InvariantCulture);
                }

                // For a percent error that contains a space, such as "5 %", the text before the
                // first space is the percentage. MinValue 10 then gives 10 - 10*5/100 = 9.5.
                if (Error.ToString().Split(' ').Length > 1)
                {
                    return double.Parse(MinValue.ToString().Replace(',', '.'), CultureInfo.InvariantCulture) -
                           double.Parse(MinValue.ToString().Replace(',', '.'), CultureInfo.InvariantCulture) *
                           double.Parse(Error.ToString().Split(' ')[0].Replace(',', '.'), CultureInfo.InvariantCulture) /
                           100;
                }

                // Otherwise the last character is taken to be the '%' and is stripped, so "2%"
                // with MinValue 50 gives 50 - 50*2/100 = 49.
                StringBuilder temp = new StringBuilder(Error.ToString());
                temp.Remove(temp.Length - 1, 1);
                return double.Parse(MinValue.ToString().Replace(',', '.'), CultureInfo.InvariantCulture) -
                       double.Parse(MinValue.ToString().Replace(',', '.'), CultureInfo.InvariantCulture) *
                       double.Parse(temp.ToString().Replace(',', '.'), CultureInfo.InvariantCulture) /
                       100;
            }
        }

        /// <summary>
        /// Mirrors MinLimitValue but adds the error to MaxValue, so MaxValue 20 with "5%" gives 21
        /// and with "1" gives 21.
        /// </summary>
        internal double MaxLimitValue
        {
            get
            {
                if (!Error.ToString().Contains('%'))
                {
                    return double.Parse(MaxValue.ToString().Replace(',', '.'), CultureInfo.InvariantCulture) +
                           double.Parse(Error.ToString().Replace(',', '.'), CultureInfo.InvariantCulture);
                }

                if (Error.ToString().Split(' ').Length > 1)
                {
                    return double.Parse(MaxValue.ToString().Replace(',', '.'), CultureInfo.InvariantCulture) +
                           double.Parse(MaxValue.ToString().Replace(',', '.'), CultureInfo.InvariantCulture) *
                           double.Parse(Error.ToString().Split(' ')[0].Replace(',', '.'), CultureInfo.InvariantCulture) /
                           100;
                }

                StringBuilder temp = new StringBuilder(Error.ToString());
                temp.Remove(temp.Length - 1, 1);
                return double.Parse(MaxValue.ToString().Replace(',', '.'), CultureInfo.InvariantCulture) +
                       double.Parse(MaxValue.ToString().Replace(',', '.'), CultureInfo.InvariantCulture) *
                       double.Parse(temp.ToString().Replace(',', '.'), CultureInfo.InvariantCulture) /
                       100;
            }
        }

        /// <summary>
        /// Both limit checks are strict, so a Value exactly equal to a widened limit counts as out
        /// of range.
        /// </summary>
        private bool IsInMinLimit => MinLimitValue < double.Parse(Value.ToString().Replace(',', '.'), CultureInfo.InvariantCulture);

        private bool IsInMaxLimit => MaxLimitValue > double.Parse(Value.ToString().Replace(',', '.'), CultureInfo.InvariantCulture);

        /// <summary>
        /// Relative deviation from the nominal MinValue, so Value 9 against MinValue 10 gives 0.1.
        /// A MinValue of 0 makes the double division give infinity or NaN instead of throwing.
        /// </summary>
        private double LowLimitError => Math.Abs((double.Parse(Value.ToString().Replace(',', '.'), CultureInfo.InvariantCulture) -
                                                  double.Parse(MinValue.ToString().Replace(',', '.'), CultureInfo.InvariantCulture)) /
                                                 double.Parse(MinValue.ToString().Replace(',', '.'), CultureInfo.InvariantCulture));

        private double MaxLimitError => Math.Abs((double.Parse(Value.ToString().Replace(',', '.'), CultureInfo.InvariantCulture) -
                                                  double.Parse(MaxValue.ToString().Replace(',', '.'), CultureInfo.InvariantCulture)) /
                                                 double.Parse(MaxValue.ToString().Replace(',', '.'), CultureInfo.InvariantCulture));

        /// <summary>
        /// True when Value lies at or beyond either widened limit.
        /// </summary>
        public bool IsError => !(IsInMinLimit && IsInMaxLimit);

        public double CalculatedError
        {
            get
            {
                // When Value is above the lower limit, the deviation is measured against MaxValue,
                // otherwise against MinValue. With Min 10, Max 20 and Error "1", Value 22 gives
                // |22-20|/20 = 0.1 and Value 15 gives 0.25.
                if (IsInMinLimit)
                {
                    return MaxLimitError;
                }

                return LowLimitError;
            }
        }
    }
}
