using System.Collections.Generic;
using Adjustment.CommonMxCommunication.DeviceStructs;
using CommonMxCommunication.Communications;
using Configurer.CommonObjects.DeviceInfoClasses;

namespace Adjustment.CommonMxCommunication.Interfaces
{
    /// <summary>
    /// The DeviceFunctionAnalyst interface.
    /// </summary>
    public interface IDeviceFunctionAnalyst
    {
        /// <summary>
        /// The service analysys.
        /// </summary>
        /// <param name="device">
        /// The device.
        /// </param>
        /// <param name="communication">
        /// The communication.
        /// </param>
        void ServiceAnalysys(MxProtocolDevice device, MxDeviceCommunication communication, List<AdditionalStatus> statuses = null);
    }
}
