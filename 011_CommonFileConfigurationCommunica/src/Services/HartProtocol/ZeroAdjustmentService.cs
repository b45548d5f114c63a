/*
 * Sends a zero-adjustment request to a HART device over a pooled serial connection and reports the
 * outcome as a boolean instead of throwing. The loader's serial settings pick the connection, a
 * HART master is opened on its transport, and HartCommand43Communication writes an empty payload
 * to the device's long address. A failed open, a failed cast or any exception yields false. The
 * master is closed and the connection released before the method returns.
 */
using System;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using CommonFileConfigurationCommunication.Communications;
using CommonFileConfigurationCommunication.Communications.Loaders;
using Adjustment.CommunicationManager;
using Configurer.CommonObjects.CommunicationClasses;
using Configurer.CommonObjects.Services;
using Jalmenex.Common.HartConfigurations.Communications;

namespace CommonFileConfigurationCommunication.Services.HartProtocol
{
    [DataContract (IsReference = true)]
    public class ZeroAdjustmentService : IZeroAdjustmentService, IDeviceService, ICommunicationRequiredService
    {
        [DataMember]
        private HartLoader _loader;
        public ILoader Loader => _loader;
        public string Name => "ZeroAdjustmentService";

        public ZeroAdjustmentService(IDeviceCommunicationSettings settings)
        {
            // The cast happens at construction, so settings that are not the serial-port kind
            // throw InvalidCastException here.
            _loader = new HartLoader { CommunicationSettings = (SerialPortDeviceCommunicationSettings)settings };
        }

        public async Task<bool> SetZero(IDeviceCommunication deviceCommunication)
        {
            try
            {
                var comCommunication = CommunicationPool.GetSerialPortConnection(
                    (_loader.CommunicationSettings as SerialPortDeviceCommunicationSettings)?.SerialPort,
                    ((SerialPortDeviceCommunicationSettings)_loader.CommunicationSettings).BaudRate,
                    ((SerialPortDeviceCommunicationSettings)_loader.CommunicationSettings).Parity,
                    ((SerialPortDeviceCommunicationSettings)_loader.CommunicationSettings).DataBits,
                    ((SerialPortDeviceCommunicationSettings)_loader.CommunicationSettings).StopBits);
                Communication.HartLite.HartCommunicationLite hartMaster = null;
                try
                {
                    hartMaster = new Communication.HartLite.HartCommunicationLite(comCommunication.Transport);
                    if (hartMaster.Open() != Communication.HartLite.OpenResult.Success)
                        return false;
                    await new HartCommand43Communication().WriteData(hartMaster,
                        null, null, ((DeviceHartCommunication)deviceCommunication).LongAddress, null, null,
                        new byte[0]);
                    // True only means the write call returned without throwing; the method does
                    // not inspect any result of WriteData.
                    return true;
                }
                finally
                {
                    hartMaster?.Close();
                    CommunicationPool.ReleaseConnection(comCommunication);
                }
            }
            catch (Exception )
            {
                // Any exception gives false, including errors from the pool, the cast or the
                // write, so callers cannot tell these failures apart.
                return false;
            }
            
        }
    }
}
