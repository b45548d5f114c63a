/*
 * Turns an add-parameter request into JSON. The device and the parameter each go to the first
 * protocol resolver that accepts them, the device also gets a connection from the first matching
 * connection resolver, and both results are wrapped in an AddParameterMessage and serialized with
 * Json.NET. IsDataSatisfied checks only the message type, while GetMessage also checks the
 * concrete model type. The resolver lists are fixed when the object is created, and list order
 * decides the winner when several resolvers match; a step with no match throws.
 */
namespace Jalmenex.GraphicsUtility.AddParameterMesage.Services
{
    using System.Collections.Generic;
    using System.Linq;
    using Configurer.CommonObjects.ConfigurationClasses;
    using Configurer.CommonObjects.ProjectClasses;
    using Exceptions;
    using GraphicsUtility.Models;
    using GraphicsUtility.Services;
    using Messages.DeviceConnection;
    using Messages.Protocols.AutodetectProtocol;
    using Messages.Protocols.HartProtocol;
    using Messages.Protocols.ModbusProtocol;
    using Messages.Protocols.JalmenexProtocol;
    using Models;
    using Newtonsoft.Json;

    public class AddParameterMessageResolver : IConfigurerMessageResolver
    {
        /// <summary>
        /// Tried in list order; a device that neither resolver accepts makes GetDeviceConnection
        /// throw DeviceConnectionNotRecognizedException.
        /// </summary>
        private readonly IEnumerable<IDeviceConnectionResolver> deviceConnectionResolvers = new List<IDeviceConnectionResolver>
        {
            new TcpConnectionResolver(),
            new SerialPortConnectionResolver(),
        };

        /// <summary>
        /// The Autodetect resolver is listed last, so it only receives devices that the three
        /// resolvers before it reject.
        /// </summary>
        private readonly IEnumerable<IDeviceMessageResolver> deviceResolvers = new List<IDeviceMessageResolver>
        {
            new HartDeviceMessageResolver(),
            new ModbusDeviceMessageResolver(),
            new JalmenexDeviceMessageResolver(),
            new AutodetectDeviceMessageResolver(),
        };

        /// <summary>
        /// Same first-match rule as the device list, with the Autodetect resolver again consulted
        /// last.
        /// </summary>
        private readonly IEnumerable<IParameterMessageResolver> paramResolvers = new List<IParameterMessageResolver>
        {
            new HartParameterMessageResolver(),
            new ModbusParameterMessageResolver(),
            new JalmenexParameterMessageResolver(),
            new AutodetectParameterMessageResolver(),
        };

        public string GetMessage(GraphicsCommunicationModelBase data)
        {
            // A model that carries the Parameter type but is not an AddParameterModel produces an
            // empty string, not an exception.
            if (!(data is AddParameterModel paramData))
            {
                return string.Empty;
            }

            // The device is resolved before the parameter, so when neither has a resolver the
            // device exception is the one that surfaces.
            DeviceMessage deviceMessage = this.GetDeviceMessage(paramData.Device);
            ParameterMessage parameterMessage = this.GetParameterMessage(paramData.Parameter);

            var addParamMessage = new AddParameterMessage(deviceMessage, parameterMessage);

            return JsonConvert.SerializeObject(addParamMessage);
        }

        public bool IsDataSatisfied(GraphicsCommunicationModelBase data)
        {
            return data.ConfigurerMessageType == ConfigurerMessageType.Parameter;
        }

        private DeviceMessage GetDeviceMessage(Device device)
        {
            // The ?? throw turns a missing resolver into DeviceResolverNotFoundException instead
            // of a null dereference; the connection is set afterwards, separately from the
            // protocol resolver.
            DeviceMessage deviceMessage = (this.deviceResolvers.FirstOrDefault(r => r.IsForDevice(device)) ??
                                          throw new DeviceResolverNotFoundException(device)).GetDevice(device);

            Connection connection = this.GetDeviceConnection(device);
            deviceMessage.DeviceConnection = connection;

            return deviceMessage;
        }

        private ParameterMessage GetParameterMessage(Configurer.CommonObjects.ConfigurationClasses.Parameter parameter)
        {
            IParameterMessageResolver
                paramResolver = this.paramResolvers.FirstOrDefault(r => r.IsParameterSatisfied(parameter)) ??
                                throw new ParameterResolverNotFoundException(parameter);

            return paramResolver.GetParameterMessage(parameter);
        }

        private Connection GetDeviceConnection(Device device)
        {
            IDeviceConnectionResolver resolver =
                    this.deviceConnectionResolvers.FirstOrDefault(r => r.IsDeviceSatisfied(device)) ??
                    throw new DeviceConnectionNotRecognizedException(device);

            return resolver.GetConnection(device);
        }
    }
}
