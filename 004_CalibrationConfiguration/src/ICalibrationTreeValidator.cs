/*
 * Contract that reports whether a given CalibrationTree is valid.
 */
using Calibration.Configuration.CalibrationTree;

namespace Calibration.Configuration
{
    public interface ICalibrationTreeValidator
    {
        bool IsValid(CalibrationTree.CalibrationTree calibrationTree);
    }
}
