/*
 * Contract for loading a CalibrationTree from the calibration file at a given path.
 */
using Calibration.Configuration.CalibrationTree;

namespace Calibration.Configuration
{
    public interface ICalibrationTreeDeserializer
    {
        CalibrationTree.CalibrationTree DeserializeCalibrationFile(string path);
    }
}
