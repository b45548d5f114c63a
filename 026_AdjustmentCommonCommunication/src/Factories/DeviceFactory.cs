/*
 * Builds a ready Device from settings and a protocol name. Services are made first because the
 * transport constructor takes them. The same protocol string goes to both factories, so it must be
 * a name that the transport factory accepts exactly.
 */
namespace Adjustment.CommonCommunication.Factories
{
    #region Using Directives

    using CalibrationUtilityTool.CommonObject;
    using Configurer.CommonObjects.CommunicationClasses;

    #endregion

    /// <summary>
    ///     фабрика создания прибора по типу протокола устройства
    /// </summary>
    public static class DeviceFactory
    {
        #region Methods

        public static Device CreateDevice(ICommunicationSettings settings, string configurationProtocol)
        {
            var services = ServiceFactory.CreateServices(configurationProtocol, settings);
            var device = DeviceCommunicationFactory.CreateCommunication(configurationProtocol, services, settings);

            return new Device(device, new ParameterFactory());
        }

        #endregion
    }
}
