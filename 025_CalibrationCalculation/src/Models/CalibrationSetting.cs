/*
 * Ordered list of calibration coefficients, filled by an algorithm through Add.
 */
using System.Collections.Generic;

namespace Calibration.Calculation.Models
{
    public class CalibrationSetting
    {
        private List<double> _array;
        /// <summary>
        /// Returns the list itself typed as read-only, so later Add calls show through it.
        /// </summary>
        public IReadOnlyList<double> CalibrationCoeffsArray => _array;

        public CalibrationSetting()
        {
            _array = new List<double>();
        }

        public void Add(double value)
        {
            _array.Add(value);
        }
    }
}
