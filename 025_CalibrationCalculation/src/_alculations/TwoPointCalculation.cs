/*
 * Fits a straight line Y = a1·X + a0 through the first two points, storing the slope and then the
 * intercept.
 */
using Calibration.Calculation.Interfaces;
using Calibration.Calculation.Models;

namespace Calibration.Calculation.Сalculations
{
    public class TwoPointCalculation : ICalibrationCalculation
    {
        public CalibrationSetting Calculate(System.Collections.Generic.IList<CheckPoint> points)
        {
            var setting = new CalibrationSetting();
            // Example: (1, 3) and (3, 7) give a1 = 2, a0 = 1; equal X values divide by zero.
            var a1 = (points[1].Y - points[0].Y) / (points[1].X - points[0].X);
            var a0 = points[0].Y - a1 * points[0].X;
            setting.Add(a1);
            setting.Add(a0);
            return setting;
        }
    }
}
