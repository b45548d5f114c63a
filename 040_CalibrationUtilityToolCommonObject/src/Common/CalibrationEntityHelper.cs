using CalibrationUtilityTool.CommonObject;
using CalibrationUtilityTool.CommonObject.Services;
using CalibrationUtilityTool.CommonObject.Type;

namespace CalibrationUtilityTool.Common
{
    public static class CalibrationEntityHelper
    {
        /// <summary>
        /// Cases are kept per protocol family: "Modbus RTU" and "Modbus TCP" are both "Modbus".
        /// </summary>
        public static string NormalizeProtocolName(string protocolName)
        {
            return protocolName != null && protocolName.ToUpperInvariant().Contains("MODBUS") ? "Modbus" : protocolName;
        }

        /// <summary>
        /// A device that keeps calibration containers is calibrated per container, any other as a
        /// whole.
        /// </summary>
        public static TypeCalibrationEntity ToTypeCalibrationEntity(Device device)
        {
            return device.DeviceCommunication.GetService<ICalibrationContainerService>() != null
                ? TypeCalibrationEntity.Container
                : TypeCalibrationEntity.DeviceCalibration;
        }
    }
}
