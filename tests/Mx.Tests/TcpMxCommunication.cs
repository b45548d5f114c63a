using System;
using System.Collections.Generic;
using System.Net;
using System.Runtime.Serialization;
using System.Threading;
using System.Threading.Tasks;
using Adjustment.CommunicationManager;
using CommonMxCommunication;
using CommonMxCommunication.Communications;
using Configurer.CommonObjects.CommunicationClasses;
using Configurer.CommonObjects.ConfigurationClasses;
using Configurer.CommonObjects.DeviceInfoClasses;
using Configurer.CommonObjects.ProjectClasses;
using Modbus.Device;
using Attribute = Configurer.CommonObjects.ConfigurationClasses.Attribute;

namespace Mx.Tests
{
    /// <summary>
    /// The link a protocol plug-in hands to 001 (as the TCP plug-in does): a pooled Modbus TCP
    /// connection to 127.0.0.1, with the Mx core doing the reading and writing.
    /// </summary>
    [DataContract(IsReference = true)]
    internal sealed class TcpMxCommunication : MxDeviceCommunication
    {
        private readonly int _port;
        private TcpConnection _connection;

        public TcpMxCommunication(int port, object addition = null) : base(1, "127.0.0.1:" + port)
        {
            _port = port;
            Addition = addition;
        }

        public object Addition { get; }

        public override async Task<ModbusMaster> GetModbusMaster()
        {
            _connection = await CommunicationPool.GetTcpConnection(IPAddress.Loopback, _port);
            var master = ModbusIpMaster.CreateIp(_connection.Transport);
            master.Transport.ReadTimeout = DeviceModbusConnection.ModbusReadTimeout;
            master.Transport.WriteTimeout = DeviceModbusConnection.ModbusWriteTimeout;
            return master;
        }

        public override void ReleaseModbusMaster() => CommunicationPool.ReleaseConnection(_connection);

        private async Task<T> WithMaster<T>(Func<ModbusMaster, Task<T>> action)
        {
            var master = await GetModbusMaster();
            try
            {
                return await action(master);
            }
            finally
            {
                ReleaseModbusMaster();
            }
        }

        public override Task<ReadWriteResult> WriteParameters(IEnumerable<Parameter> parameters) =>
            WithMaster(master => WriteModbusParameters(master, ModbusAddress, parameters));

        public override Task<ReadWriteResult> UpdateParameters(IEnumerable<Parameter> parameters) =>
            WithMaster(master => UpdateModbusParameters(master, ModbusAddress, parameters));

        public override Task<Dictionary<Parameter, object>> ReadParametersValues(IEnumerable<Parameter> parameters) =>
            WithMaster(master => ReadModbusParametersValues(master, ModbusAddress, parameters));

        public override Task<Device> RereadDevice(string password, CancellationToken cancellationToken) =>
            WithMaster(master => new DeviceModbusConnection(master, ModbusAddress, Addition)
                .ReadConfigurationAsync(this, password, new List<AdditionalStatus>(), cancellationToken));

        protected override MxDeviceCommunication CopyBaseCommunication() => new TcpMxCommunication(_port);

        public override ICommunicationSettings GetCommunicationSettings() => throw new NotSupportedException();
        public override Task<ReadWriteResult> WriteAttributes(IEnumerable<Attribute> attributes, IEnumerable<Parameter> parameters) => throw new NotSupportedException();
        public override Task<ReadWriteResult> UpdateAttributes(IEnumerable<Attribute> attributes, IEnumerable<Parameter> parameters) => throw new NotSupportedException();
        public override Task<Dictionary<Attribute, object>> ReadAttributesValues(IEnumerable<Attribute> attributes, IEnumerable<Parameter> parameters) => throw new NotSupportedException();
        public override Task<bool> Ping(CancellationToken cancellationToken) => throw new NotSupportedException();
        public override Task LockConnection() => throw new NotSupportedException();
        public override void ReleaseConnection() => throw new NotSupportedException();
        public override Task WriteDataAsync(byte[] message) => throw new NotSupportedException();
        public override Task<byte[]> ReadDataAsync() => throw new NotSupportedException();
        public override Task<byte[]> ReadDataAsync(int count) => throw new NotSupportedException();
    }
}
