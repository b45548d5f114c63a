using Configurer.CommonObjects.CommunicationClasses;

namespace CalibrationUtilityTool.CommonObject
{
    /// <summary>
    /// A device as the calibration tool holds it: the common device together with the convertor
    /// that turns the parameters of a calibration case into parameters of this device.
    /// </summary>
    public class Device : Configurer.CommonObjects.ProjectClasses.Device
    {
        public Device(IDeviceCommunication comDevice, IParameterConvertor parameterConvertor, string deviceName = "")
            : base(null, comDevice, deviceName)
        {
            ParameterConvertor = parameterConvertor;
        }

        public IParameterConvertor ParameterConvertor { get; }
    }
}
