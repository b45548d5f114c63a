/*
 * Derives one slope k = Y/X from the first point, for a line through the origin.
 */
using Calibration.Calculation.Interfaces;
using Calibration.Calculation.Models;

namespace Calibration.Calculation.Сalculations
{
    public class InclineCalculation : ICalibrationCalculation
    {
        public CalibrationSetting Calculate(System.Collections.Generic.IList<CheckPoint> points)
        {
            var setting = new CalibrationSetting();
            // Example: (4, 10) gives 2.5; X of zero gives infinity or NaN.
            var k = points[0].Y / points[0].X;
            setting.Add(k);
            return setting;
        }
    }
}
