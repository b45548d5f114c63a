/*
 * Contract that builds a CalibrationTree from a catalog path and lets callers set the device
 * language.
 */
using Calibration.Configuration.CalibrationTree;

namespace Calibration.Configuration
{
    public interface ICalibrationTreeProvider
    {
        CalibrationTree.CalibrationTree DeserializeCalibrationData(string catalogPath);
        void SetDeviceLanguage(string language);
    }
}
