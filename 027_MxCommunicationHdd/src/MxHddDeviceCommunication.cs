/*
 * A device communication for HDD-sourced devices, serialized by data contract. Almost every live
 * operation throws NotSupportedException, including parameter and attribute reads and writes,
 * ping, raw data I/O, Modbus master access and connection locking, and GetCommunicationSettings
 * returns null. RereadDevice is the one working operation: it reads Address as host and port,
 * borrows a pooled TCP connection, reads the configuration over Modbus and releases the
 * connection. Equality compares Version and CurrentDevice.DeviceName.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading;
using System.Threading.Tasks;
using CommonMxCommunication;
using CommonMxCommunication.Communications;
using Adjustment.CommunicationManager;
using Configurer.CommonObjects.CommunicationClasses;
using Configurer.CommonObjects.ConfigurationClasses;
using Configurer.CommonObjects.DeviceInfoClasses;
using Configurer.CommonObjects.Exceptions;
using Configurer.CommonObjects.ProjectClasses;
using Modbus.Device;

namespace MxCommunicationHdd
{
    /// <summary>
    /// With IsReference set, the data contract serializer writes an instance that is shared by
    /// several objects only once and restores references to it.
    /// </summary>
    [DataContract(IsReference = true)]
    public class MxHddDeviceCommunication : MxDeviceCommunication
    {
        /// <summary>
        /// The device code and the group addresses are fixed; only the address, version and
        /// algorithm parameters vary.
        /// </summary>
        public MxHddDeviceCommunication(string address, string version = "",
            AlgorithmParameters algorithmParameters = null) : base(device: 0x00, address: address, groupAddresses: "", version: version,
                algorithmParameters: algorithmParameters)
        {

        }

        public override ICommunicationSettings GetCommunicationSettings()
        {
           return null;
        }

        public override Task<ReadWriteResult> WriteParameters(IEnumerable<Parameter> parameters)
        {
            throw new NotSupportedException();
        }

        public override Task<Dictionary<Parameter, object>> ReadParametersValues(IEnumerable<Parameter> parameters)
        {
            throw new NotSupportedException();
        }

        public override Task<ReadWriteResult> WriteAttributes(IEnumerable<Configurer.CommonObjects.ConfigurationClasses.Attribute> attributes, IEnumerable<Parameter> parametersWithAttributes)
        {
            throw new NotSupportedException();
        }

        public override Task<ReadWriteResult> UpdateAttributes(IEnumerable<Configurer.CommonObjects.ConfigurationClasses.Attribute> attributes, IEnumerable<Parameter> parametersWithAttributes)
        {
            throw new NotSupportedException();
        }

        public override Task<Dictionary<Configurer.CommonObjects.ConfigurationClasses.Attribute, object>> ReadAttributesValues(IEnumerable<Configurer.CommonObjects.ConfigurationClasses.Attribute> attributes, IEnumerable<Parameter> parametersWithAttributes)
        {
            throw new NotSupportedException();
        }

        public override async Task<Device> RereadDevice(string password, CancellationToken cancellationToken)
        {
            try
            {
                // The text before the first colon is parsed as an IP address, and the text after
                // the last colon as the port. An address with no colon gives the whole string to
                // both parses, and the resulting FormatException is not turned into
                // DeviceOfflineException.
                var ipConnection = await CommunicationPool.GetTcpConnection(
                    System.Net.IPAddress.Parse(Address.Split(':').FirstOrDefault()), int.Parse(Address.Split(':').Last()));
                try
                {
                    var master = ModbusIpMaster.CreateIp(ipConnection.Transport);
                    // The read and write timeouts are both set to ModbusReadTimeout.
                    master.Transport.ReadTimeout = DeviceModbusConnection.ModbusReadTimeout;
                    master.Transport.WriteTimeout = DeviceModbusConnection.ModbusReadTimeout;
                    var connection = new DeviceModbusConnection(master, 1);

                    // The method passes itself so that the connection reads the configuration for
                    // this communication, and it starts a fresh status list.
                    var device = await connection.ReadConfigurationAsync(this, password, new List<AdditionalStatus>(), cancellationToken);

                    return device;
                }
                finally
                {
                    // The pooled connection is returned even when reading fails or is cancelled.
                    CommunicationPool.ReleaseConnection(ipConnection);
                }
            }
            catch (TimeoutException)
            {
                // Only timeouts, whether from connecting or from reading, become
                // DeviceOfflineException carrying the address; every other exception propagates
                // unchanged.
                throw new DeviceOfflineException(Address);
            }
        }

        public override Task<bool> Ping(CancellationToken cancellationToken)
        {
            throw new NotSupportedException();
        }

        public override Task<ReadWriteResult> UpdateParameters(IEnumerable<Parameter> parameters)
        {
            throw new NotSupportedException();
        }

        public override Task<ModbusMaster> GetModbusMaster()
        {
            throw new NotSupportedException();
        }

        public override void ReleaseModbusMaster()
        {
            throw new NotSupportedException();
        }

        protected override MxDeviceCommunication CopyBaseCommunication()
        {
            // The copy keeps only Address; the version and algorithm parameters are not carried
            // over.
            return new MxHddDeviceCommunication(Address);
        }

        public override Task LockConnection()
        {
            throw new NotSupportedException();
        }

        public override void ReleaseConnection()
        {
            throw new NotSupportedException();
        }

        public override Task WriteDataAsync(byte[] message)
        {
            throw new NotSupportedException();
        }

        public override Task<byte[]> ReadDataAsync()
        {
            throw new NotSupportedException();
        }

        public override Task<byte[]> ReadDataAsync(int count)
        {
            throw new NotSupportedException();
        }

        public override bool Equals(object obj)
        {
            var mxComm = obj as MxHddDeviceCommunication;
            if (mxComm == null)
            {
                return false;
            }
            // Основной идентификатор устройства, обязательно проверяется.
            // Поэтому сравнение будет производиться по версии прошивки и наименованию устройства.
            bool result = string.Equals(mxComm.Version, Version, StringComparison.InvariantCulture);
            // Address is not compared, so two instances with the same version and device name are
            // equal at different addresses. The device names are read only when the versions
            // match, and that read needs CurrentDevice to be set on both instances.
            result = result && string.Equals(mxComm.CurrentDevice.DeviceName, CurrentDevice.DeviceName, StringComparison.InvariantCulture);

            return result;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
