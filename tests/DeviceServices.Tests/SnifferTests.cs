/*
 * Sniffs a simulated gateway on a serial line while a Modbus TCP master reads it, then decodes,
 * logs and checks the two frames it reports. The device is found over TCP, and its services go to
 * an RS communication on one end of a socat pair, with the device listening on the other. The
 * sniffer session runs in a fixed order: start, interception settings and the master's read. Then
 * come two frame reads, a heartbeat, stop and release. Logs go to the device's folder, where the
 * journal is read back.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Adjustment.ModbusConfigurations.Frames;
using CommonMxCommunication.DeviceStructs.Sniffer;
using Configurer.CommonObjects.Services;
using FenleLix.GatewayModel;
using FenleLix.ViewModels.SnifferViewModels;
using Jalmenex.Common.Tools.Logging;
using MxCommunicationRS.Communications;
using MxCommunicationTcp.InfrastructureLayer.Details;
using Xunit;
using Resources = FenleLix.Localization.Properties.Resources;

namespace DeviceServices.Tests
{
    public class SnifferTests
    {
        /// <summary>
        /// The gateway is found over TCP and its connection changed to its serial line (the RS
        /// plug-in's communication takes over its services, as its UpdateCommunication does); it is
        /// sniffed there while a Modbus TCP master reads its mode; the packets it passes are decoded and logged as the sniffer
        /// table does (TableViewModel.AddMessage, whose parent window is a WPF view).
        /// </summary>
        [Fact]
        public async Task FramesTheGatewayPassesAreDecodedAndLogged()
        {
            using (var standIn = new MxStandIn(gateway: true))
            {
                var master = Path.Combine(standIn.Folder, "master");
                var line = Path.Combine(standIn.Folder, "device");
                // socat pairs master, where the RS communication opens, with device, where the
                // simulated gateway listens.
                var socat = Process.Start(new ProcessStartInfo("socat", $"pty,raw,echo=0,link={master} pty,raw,echo=0,link={line}") {UseShellExecute = false});
                try
                {
                    // Waits up to 50 × 100 ms = 5 s for socat to create both links.
                    for (var i = 0; i < 50 && !(File.Exists(master) && File.Exists(line)); i++)
                        Thread.Sleep(100);
                    standIn.Device.StartSerial(line);
                    var logs = Path.Combine(standIn.Folder, "logs");
                    // Loggers are pointed at this test's folder, so the sniffer journal read at
                    // the end holds only this test's packets.
                    JalmenexLogging.ReconfigLoggers(logs, Path.Combine(logs, "sniffer"), Path.Combine(logs, "watch"));
                    var found = await new ReadConfigurationService().ReadConfigurationAsync(IPAddress.Loopback, standIn.Port, 1, "", CancellationToken.None);
                    // The services found over TCP are handed to the RS communication at 9600 baud,
                    // no parity, 8 data bits, one stop bit, address "1".
                    var gateway = new MxRsDeviceCommunication((System.Collections.Generic.IReadOnlyDictionary<string, Configurer.CommonObjects.CommunicationClasses.IDeviceService>) found.DeviceCommunication.GetServices(), "1", 9600, Parity.None, 8, StopBits.One, master);
                    var sniffer = gateway.GetService<ISnifferService>();

                    await sniffer.StartSnifferAsync();
                    // The reply header's bytes 2 and 3 give the packet length, here 4, the header
                    // alone.
                    await sniffer.SendPacket(new InterceptionSettingsSnifferPacket {InterceptionMask = 0xff}.GetBytes());
                    Assert.Equal(new byte[] {2, 0, 4, 0}, await sniffer.ReadPacket(4));
                    using (var client = new System.Net.Sockets.TcpClient("127.0.0.1", standIn.Port))
                        Assert.Equal(new ushort[] {0}, await Modbus.Device.ModbusIpMaster.CreateIp(client).ReadHoldingRegistersAsync(1, 0x40, 1));

                    var description = DescriptionViewModel.Create();
                    var notes = new[] {0, 1}.Select(i =>
                    {
                        // Each packet is read as a 4-byte header, then as the length from bytes 2
                        // and 3 minus the 4 bytes already read.
                        var header = sniffer.ReadPacket(4).Result;
                        var packet = header.Concat(sniffer.ReadPacket(BitConverter.ToUInt16(header, 2) - 4).Result).ToArray();
                        var note = SnifferNoteGenerator.CreateSnifferPacketNote(packet, i, i == 0);
                        // The note's localized message type picks Request or Response mode for the
                        // description parser.
                        var text = description.ParseDescription(note.MessageType == Resources.Sniffer_Request ? MessageType.Request : MessageType.Response, note.ModbusFrame);
                        JalmenexLogging.LogSnifferPacket(note.Index, note.Time, note.SourceInterface, note.ReceiverInterface, note.Protocol, note.MessageLength,
                            note.MessageType, note.Information, BitConverter.ToString(note.RawData ?? new byte[1]).Replace("-", " "), text);
                        return note;
                    }).ToList();
                    await sniffer.SendPacket(new HeartBeatSnifferPacket().GetBytes());
                    // The heartbeat reply is also a header-only packet of length 4.
                    Assert.Equal(new byte[] {1, 0, 4, 0}, await sniffer.ReadPacket(4));
                    await sniffer.SendPacket(new StopExchangeSnifferPacket().GetBytes());
                    sniffer.ReleaseSnifferConnection();

                    Assert.Equal(new[] {"Request", "Response"}, notes.Select(n => n.MessageType));
                    Assert.All(notes, n => Assert.Equal(SnifferNoteState.Normal, n.State));
                    // Unit 1, function 3, register 0x40, count 1: the master's read as a Modbus
                    // RTU frame.
                    Assert.Equal(new byte[] {1, 3, 0, 0x40, 0, 1}, notes[0].RawData.Take(6));
                    Assert.Equal(new[] {Resources.UniversalGateway_Ethernet + ": " + Resources.Master, Resources.UniversalGateway_Rs485 + ": " + Resources.Slave},
                        new[] {notes[0].SourceInterface, notes[0].ReceiverInterface});
                    Assert.Equal(3, notes[1].ModbusFrame.ModbusMessage.FunctionCode);
                    // There is exactly one journal file under sniffer/Log, and each line starts
                    // with the note index and a tab.
                    var journal = File.ReadAllLines(Directory.GetFiles(Path.Combine(logs, "sniffer", "Log")).Single());
                    Assert.StartsWith("0\t", journal[0]);
                    Assert.Contains("01 03 00 40 00 01", journal[0]);
                    // The response line holds the reply: unit 1, function 3, byte count 2, value
                    // 0.
                    Assert.Contains(journal, l => l.StartsWith("1\t") && l.Contains("01 03 02 00 00"));
                }
                finally
                {
                    socat.Kill();
                }
            }
        }
    }
}
