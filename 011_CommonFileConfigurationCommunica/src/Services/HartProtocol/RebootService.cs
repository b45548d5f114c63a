/*
 * Reboots a HART device over a serial port. The stored loader's serial settings select a pooled
 * connection, a HART master is opened on that connection's transport, and
 * HartCommand42Communication writes an empty payload to the device's long address. The master is
 * closed and the connection released on every path. Any failure, including a failed open, reaches
 * the caller as a CommunicationException.
 */
using System;
using System.Runtime.Serialization;
using System.ServiceModel;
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
    public class RebootService : IRebootService, IDeviceService, ICommunicationRequiredService
    {
        /// <summary>
        /// Only the loader is serialized, and it carries the serial settings that Reboot reads back
        /// on each call.
        /// </summary>
        [DataMember]
        private HartLoader _loader;
        public ILoader Loader => _loader;
        public string Name => "RebootService";

        public RebootService(IDeviceCommunicationSettings settings)
        {
            // The settings are cast to the serial-port kind here, so any other settings type
            // throws InvalidCastException at construction rather than at reboot.
            _loader = new HartLoader { CommunicationSettings = (SerialPortDeviceCommunicationSettings)settings };
        }

        public async Task Reboot(IDeviceCommunication deviceCommunication)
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
                        throw new CommunicationException();
                    // The cast requires the caller's communication to be the HART kind; any other
                    // kind throws, and the catch below turns that into a CommunicationException.
                    await new HartCommand42Communication().WriteData(hartMaster,
                        null, null, ((DeviceHartCommunication)deviceCommunication).LongAddress, null, null,
                        new byte[0]);



                }
                finally
                {
                    // Close runs only if the master was created. The release follows it, so the
                    // pooled port is returned even when Open or the write throws.
                    hartMaster?.Close();
                    CommunicationPool.ReleaseConnection(comCommunication);
                }
            }
            catch (Exception)
            {
                // Every exception, including the one thrown for a failed open and any error from
                // the pool, is rethrown as a new CommunicationException without the original as
                // its inner exception.
                throw new CommunicationException();
            }
            
        }
    }
}
