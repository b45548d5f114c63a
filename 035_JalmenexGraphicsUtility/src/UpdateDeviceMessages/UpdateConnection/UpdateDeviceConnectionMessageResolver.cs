/*
 * Builds the connection-update message for a device in two lookups. First a protocol resolver
 * turns the Device into a DeviceMessage. Then a connection resolver supplies the Connection that
 * is attached to it. Both lookups take the first matching entry of a fixed list and throw a named
 * exception when none matches, so an unsupported device aborts the whole message.
 */
using System.Collections.Generic;
using System.Linq;
using Configurer.CommonObjects.ProjectClasses;
using Newtonsoft.Json;
using Jalmenex.GraphicsUtility.AddParameterMesage.Models;
using Jalmenex.GraphicsUtility.AddParameterMesage.Services;
using Jalmenex.GraphicsUtility.Exceptions;
using Jalmenex.GraphicsUtility.Messages.DeviceConnection;
using Jalmenex.GraphicsUtility.Messages.Protocols.AutodetectProtocol;
using Jalmenex.GraphicsUtility.Messages.Protocols.HartProtocol;
using Jalmenex.GraphicsUtility.Messages.Protocols.ModbusProtocol;
using Jalmenex.GraphicsUtility.Messages.Protocols.JalmenexProtocol;
using Jalmenex.GraphicsUtility.Models;
using Jalmenex.GraphicsUtility.Services;

namespace Jalmenex.GraphicsUtility.UpdateDeviceMessages.UpdateConnection
{
    public class UpdateDeviceConnectionMessageResolver : IConfigurerMessageResolver
    {
        /// <summary>
        /// Tried in list order, TCP before serial port; the first resolver that accepts the device
        /// supplies the connection.
        /// </summary>
        private readonly IEnumerable<IDeviceConnectionResolver> deviceConnectionResolvers =
            new List<IDeviceConnectionResolver>
            {
                new TcpConnectionResolver(),
                new SerialPortConnectionResolver()
            };

        /// <summary>
        /// Tried in list order with Autodetect last, so any earlier resolver that accepts a device
        /// takes precedence over it.
        /// </summary>
        private readonly IEnumerable<IDeviceMessageResolver> deviceResolvers = new List<IDeviceMessageResolver>
        {
            new HartDeviceMessageResolver(),
            new ModbusDeviceMessageResolver(),
            new JalmenexDeviceMessageResolver(),
            new AutodetectDeviceMessageResolver(),
        };
        
        
        public string GetMessage(GraphicsCommunicationModelBase data)
        {
            // A model of another class carrying the UpdateDeviceConnection tag yields an empty
            // string, not JSON.
            if (!(data is UpdateDeviceConnectionModel updateDevice))
            {
                return string.Empty;
            }

            var deviceMessage = GetDeviceMessage(updateDevice.Device);

            var message = new UpdateDeviceConnectionMessage(deviceMessage);

            return JsonConvert.SerializeObject(message);

            // Resolves the protocol message first, then attaches the connection; either lookup may
            // throw and stop the message.
            DeviceMessage GetDeviceMessage(Device device)
            {
                var deviceResolver = deviceResolvers.FirstOrDefault(r => r.IsForDevice(device))
                                     ?? throw new DeviceResolverNotFoundException(device);
                
                var protocolDevice = deviceResolver.GetDevice(device);
                
                var protocolConnection = GetDeviceConnection(device);
                
                // The connection is assigned onto the object the protocol resolver returned,
                // replacing whatever DeviceConnection it held.
                protocolDevice.DeviceConnection = protocolConnection;
                
                return protocolDevice;
            }

            // Throws DeviceConnectionNotRecognizedException when neither TCP nor serial port
            // accepts the device.
            Connection GetDeviceConnection(Device device)
            {
                var deviceConnection =
                    deviceConnectionResolvers.FirstOrDefault(r => r.IsDeviceSatisfied(device))
                    ?? throw new DeviceConnectionNotRecognizedException(device);

                return deviceConnection.GetConnection(device);
            }
        }

        public bool IsDataSatisfied(GraphicsCommunicationModelBase data)
        {
            return data.ConfigurerMessageType == ConfigurerMessageType.UpdateDeviceConnection;
        }
    }
}
