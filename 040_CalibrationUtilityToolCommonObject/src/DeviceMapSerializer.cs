/*
 * Holds the calibration container ids, a device service and a map of sensor-type registers, all
 * set once by the constructor and handed back unchanged by the three getters.
 */
using System.Collections.Generic;
using CalibrationUtilityTool.CommonObject.Type;
using Configurer.CommonObjects.CommunicationClasses;

namespace CalibrationUtilityTool.CommonObject
{
    /// <summary>
    /// The device map as read for one device: the calibration container ids, the matching
    /// service and the sensor-type registers.
    /// </summary>
    public class DeviceMapSerializer
    {
        /// <summary>
        /// Kept as given, not copied, so a lazy sequence runs again each time a caller enumerates
        /// it.
        /// </summary>
        private readonly IEnumerable<int> _calibContainerIds;
        private readonly IDeviceService _devMatchService;
        /// <summary>
        /// The getter returns this same instance, so a caller that edits it changes what every
        /// later caller sees.
        /// </summary>
        private readonly Dictionary<int, SensRangeInf> _devTypeSensorReg;

        public DeviceMapSerializer(IEnumerable<int> calibContainerIds, IDeviceService devMatchService,
            Dictionary<int, SensRangeInf> devTypeSensorReg)
        {
            _calibContainerIds = calibContainerIds;
            _devMatchService = devMatchService;
            _devTypeSensorReg = devTypeSensorReg;
        }

        public IEnumerable<int> GetAvailableCalibContainerIds() => _calibContainerIds;

        public IDeviceService GetDevMatchService() => _devMatchService;

        public Dictionary<int, SensRangeInf> GetDevTypeSensorReg() => _devTypeSensorReg;
    }
}
