namespace Configurer.CommonObjects.Services
{
    /// <summary>
    /// Marks a device that can be adjusted by the calibration tool.
    /// </summary>
    public interface ICalibrationService
    {
    }
}
