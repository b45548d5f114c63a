/*
 * Reads the whole archive in one session on the device's Modbus master. It first reads the counts,
 * then every channel name, then the records in batches sized to fit the per-request limit,
 * decoding each record into a time and per-channel values. The master is released however the read
 * ends. Link failures surface as DeviceOfflineException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using Adjustment.CommonMxCommunication.ExtensionMethods;
using CommonMxCommunication.Communications;
using Configurer.CommonObjects.ArchiveClasses;
using Configurer.CommonObjects.Exceptions;
using Configurer.CommonObjects.Services;

namespace CommonMxCommunication.Services
{
    /// <summary>
    /// Reads the archive an Mx device with an archive container (0x9Fxx) keeps in holding
    /// registers: the channel and record counts, the channel names (16 registers each, as the
    /// identification strings) and the records. A record is its time (seconds since 1970 in the
    /// device's clock, two registers, low word first) and per channel a float value (two
    /// registers, low word first) and a quality register (0 good).
    /// </summary>
    [DataContract(IsReference = true)]
    public class MxArchiveService : IArchiveService, ICommunicationRequiredService
    {
        public const ushort ChannelCountRegister = 0xD000;
        public const ushort RecordCountRegister = 0xD001;
        public const ushort ChannelNamesRegister = 0xD010;
        public const ushort RecordsRegister = 0xD400;
        /// <summary>
        /// The most registers asked for in one batch of records, unless a single record is longer.
        /// </summary>
        private const int RegistersPerRequest = 120;

        public MxArchiveService(MxDeviceCommunication communication)
        {
            Communication = communication;
        }

        public string Name => nameof(MxArchiveService);

        [DataMember]
        public MxDeviceCommunication Communication { get; set; }

        public async Task<Archive> ReadArchive(string source)
        {
            try
            {
                // Every successful GetModbusMaster must be matched by ReleaseModbusMaster, which
                // the finally below ensures.
                var master = await Communication.GetModbusMaster();
                try
                {
                    var slave = Communication.ModbusAddress;
                    // The two counts sit in adjacent registers, so one read returns both: index 0
                    // holds the channels and index 1 the records.
                    var counts = await master.ReadHoldingRegistersAsync(slave, ChannelCountRegister, 2);
                    var names = new List<string>();
                    for (var i = 0; i < counts[0]; i++)
                    {
                        names.Add(await DeviceModbusConnection.GetStringFromRegister(master, slave,
                            (ushort) (ChannelNamesRegister + i * DeviceModbusConnection.StringLength), DeviceModbusConnection.StringLength));
                    }

                    // A record is 2 time registers plus 3 per channel (2 for the float, 1 for
                    // quality). With 4 channels, a record is 14 registers, so 120 / 14 gives 8
                    // records per request.
                    var recordLength = 2 + 3 * names.Count;
                    // Math.Max keeps at least one record per request when a record is longer than
                    // 120 registers.
                    var recordsPerRequest = Math.Max(1, RegistersPerRequest / recordLength);
                    var values = new Dictionary<DateTime, ICollection<ArchiveValue>>();
                    for (var record = 0; record < counts[1]; record += recordsPerRequest)
                    {
                        /// <summary>
                        /// The last batch holds only what remains. For example, 20 records at 8 per
                        /// request are read as 8, 8 and 4.
                        /// </summary>
                        var count = Math.Min(recordsPerRequest, counts[1] - record);
                        var registers = await master.ReadHoldingRegistersAsync(slave,
                            (ushort) (RecordsRegister + record * recordLength), (ushort) (count * recordLength));
                        for (var i = 0; i < count; i++)
                        {
                            // Byte offsets are 0 for the time, 4 + 6c for channel c's float and 8
                            // + 6c for its quality. For channel 1, that is bytes 10 and 14.
                            var bytes = registers.Skip(i * recordLength).Take(recordLength).ToArray().FromModbusUshorts();
                            // Records are keyed by time, so a later record with the same time
                            // replaces an earlier one. Quality 0 maps to GeneralGood and any other
                            // value to GeneralBad.
                            values[new DateTime(1970, 1, 1).AddSeconds(BitConverter.ToUInt32(bytes, 0))] = names
                                .Select((name, channel) => new ArchiveValue(name,
                                    BitConverter.ToSingle(bytes, 4 + channel * 6).ToString(),
                                    BitConverter.ToUInt16(bytes, 8 + channel * 6) == 0 ? Archive.GeneralGood : Archive.GeneralBad))
                                .ToList();
                        }
                    }

                    return new Archive(names, values, source);
                }
                finally
                {
                    Communication.ReleaseModbusMaster();
                }
            }
            catch (Exception e) when (e is SocketException || e is System.IO.IOException || e is InvalidOperationException)
            {
                // Only socket, IO and invalid-operation errors, including those from obtaining the
                // master, become DeviceOfflineException. Any other exception passes through
                // unchanged.
                throw new DeviceOfflineException(Communication.Address, e);
            }
        }
    }
}
