/*
 * Fits r0 and pmax from the first two points so that each point satisfies X = pmax·Y/(r0 + Y);
 * other points are ignored.
 */
using Calibration.Calculation.Interfaces;
using Calibration.Calculation.Models;

namespace Calibration.Calculation.Сalculations
{
    public class HyperboleTwoPointCalculation : ICalibrationCalculation
    {
        public CalibrationSetting Calculate(System.Collections.Generic.IList<CheckPoint> points)
        {
            var setting = new CalibrationSetting();
            // The denominator is zero when both points have the same X/Y ratio, giving infinity or
            // NaN.
            var r0 = points[0].Y * points[1].Y * (points[1].X - points[0].X) / (points[0].X * points[1].Y - points[1].X * points[0].Y);
            var pmax = points[0].X *(r0 / points[0].Y + 1);
            setting.Add(r0);
            setting.Add(pmax);
            return setting;
        }
    }
}
