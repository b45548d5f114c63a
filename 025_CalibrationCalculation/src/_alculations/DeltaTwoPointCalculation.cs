/*
 * Computes one offset coefficient, Y minus X of the first point; any further points are ignored.
 */
using Calibration.Calculation.Interfaces;
using Calibration.Calculation.Models;

namespace Calibration.Calculation.Сalculations
{
    public class DeltaTwoPointCalculation : ICalibrationCalculation
    {
        public CalibrationSetting Calculate(System.Collections.Generic.IList<CheckPoint> points)
        {
            var setting = new CalibrationSetting();
            // Example: point (10, 12) gives 2; an empty list fails at the index.
            var a1 = points[0].Y - points[0].X;
            setting.Add(a1);
            return setting;
        }
    }
}
