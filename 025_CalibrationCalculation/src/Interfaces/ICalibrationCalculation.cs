/*
 * Contract that turns a list of check points into calibration coefficients.
 */
using Calibration.Calculation.Models;

namespace Calibration.Calculation.Interfaces
{
    public interface ICalibrationCalculation
    {
        CalibrationSetting Calculate(System.Collections.Generic.IList<CheckPoint> points);
    }
}
