/*
 * Drives the configurer's link to the chart process end to end. A fixture starts the communication
 * service once and opens the chart under the de-DE culture with a device update queued. The tests
 * then send models through the service and read back what the chart wrote to received.txt, one
 * JSON object per line. Lines starting with "pid " mark each chart start and "culture " its
 * culture, and the helpers count starts and messages by these prefixes. All tests share one
 * service and chart, so each compares only the messages past a count taken before it sends.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Configurer.CommonObjects.CommunicationClasses;
using Configurer.CommonObjects.ConfigurationClasses;
using CommonMxCommunication.DeviceStructs;
using Configurer.CommonObjects.ProjectClasses;
using Configurer.CommonObjects.Services;
using Jalmenex.CommonConfiguration.Communications;
using Jalmenex.GraphicsUtility.Exceptions;
using Jalmenex.GraphicsUtility.Models;
using Jalmenex.GraphicsUtility.Services;
using Newtonsoft.Json.Linq;
using Xunit;

namespace ChartLink.Tests
{
    /// <summary>
    /// One link per test run, as the configurer holds one: the pipe name is fixed and the service
    /// is never torn down. It is started as 013 starts it once IsEnabled holds (the Windows check
    /// is skipped), and the chart is opened with a message queued before the chart connects.
    /// The chart is the stand-in GraphicsUtility.App, which ChartExecutablePath finds beside the
    /// tests and which records what arrives in received.txt.
    /// </summary>
    public class ChartFixture
    {
        /// <summary>
        /// Lives beside the test assemblies in the base directory. It is deleted when the fixture
        /// starts, so counts of starts and messages begin at zero.
        /// </summary>
        public static readonly string Received = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "received.txt");

        public ChartFixture()
        {
            File.Delete(Received);
            Device = NewOfflineDevice("TRM");
            Service = new GraphicsUtilityCommunicationService();
            // The service is started and checked before any chart exists, so StartedBeforeOpening
            // reflects the service alone.
            Service.Start();
            StartedBeforeOpening = Service.IsStarted();

            // The caller's culture is restored in finally even if opening throws. The first
            // recorded line, "culture de-DE", shows that the culture reached the chart.
            var culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                // The name is set before the model is built, so the message that arrives later
                // must carry "Queued". IsConnected is read before OpenChart, when no chart can be
                // connected yet.
                Device.UserDeviceName = "Queued";
                ConnectedBeforeOpening = Service.IsConnected();
                Opened = OpenChart(Service, new UpdateDeviceModel(Device));
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }

            // Waits up to 30 s for the queued message, which only arrives once the chart has
            // connected.
            QueuedArrived = WaitForMessages(1);
        }

        public GraphicsUtilityCommunicationService Service { get; }
        public Device Device { get; }
        public bool StartedBeforeOpening { get; }
        public bool ConnectedBeforeOpening { get; }
        public bool Opened { get; }
        public List<JObject> QueuedArrived { get; }

        /// <summary>
        /// A device with no parameter catalogue, on offline communication with no services; enough
        /// for update and connection messages that carry only the id and names.
        /// </summary>
        public static Device NewOfflineDevice(string name) =>
            new Device(null, new DeviceOfflineCommunication(new Dictionary<string, IDeviceService>(), null, null, "Offline", "1.0"), name);

        public static string[] Lines()
        {
            // FileShare.ReadWrite keeps the read from failing while another process has the file
            // open for writing.
            using (var stream = new FileStream(Received, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                // Split on the platform newline with empty entries dropped, so a trailing newline
                // leaves no blank line.
                return new StreamReader(stream).ReadToEnd().Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
            }
        }

        /// <summary>
        /// Opens the chart with a queued message, again if no chart started: under Mono the lookup
        /// of a running chart fails when another process exits meanwhile, and Execute then logs
        /// that and starts nothing, as a user would see and open the chart again.
        /// </summary>
        public static bool OpenChart(GraphicsUtilityCommunicationService service, GraphicsCommunicationModelBase model)
        {
            // Counts the starts already recorded, so success means a new "pid " line beyond this
            // count, not just any line.
            var started = File.Exists(Received) ? Lines().Count(l => l.StartsWith("pid ")) : 0;
            var opened = false;
            // Up to three attempts, each waiting 15 s for a new start (45 s at most). If no start
            // is ever recorded, the result of the last OpenChart is still returned.
            for (var attempt = 0; attempt < 3; attempt++)
            {
                opened = service.OpenChart(model);
                var deadline = DateTime.Now.AddSeconds(15);
                while (DateTime.Now < deadline)
                {
                    if (File.Exists(Received) && Lines().Count(l => l.StartsWith("pid ")) > started)
                    {
                        return opened;
                    }

                    Thread.Sleep(100);
                }
            }

            return opened;
        }

        /// <summary>
        /// Messages the chart has recorded, once there are at least <paramref name="count"/>.
        /// </summary>
        public static List<JObject> WaitForMessages(int count)
        {
            // A count of 0 returns at once with whatever is recorded, which is how callers take a
            // baseline. Otherwise it polls every 100 ms for up to 30 s, then returns what it has,
            // possibly fewer than asked, for the assertion to report.
            var deadline = DateTime.Now.AddSeconds(30);
            while (true)
            {
                // Only lines starting with "{" are messages; the pid and culture lines are
                // skipped.
                var messages = File.Exists(Received)
                    ? Lines().Where(l => l.StartsWith("{")).Select(JObject.Parse).ToList()
                    : new List<JObject>();
                if (messages.Count >= count || DateTime.Now > deadline)
                {
                    return messages;
                }

                Thread.Sleep(100);
            }
        }
    }

    /// <summary>
    /// xUnit builds one ChartFixture for all tests in this class and passes it to each test's
    /// constructor, so the chart and service persist between tests.
    /// </summary>
    public class ChartLinkTests : IClassFixture<ChartFixture>
    {
        private readonly ChartFixture chart;

        public ChartLinkTests(ChartFixture chart)
        {
            this.chart = chart;
        }

        private async Task<List<JObject>> Send(params GraphicsCommunicationModelBase[] models)
        {
            // Takes a baseline count, sends the models in order awaiting each, and returns only
            // the messages past the baseline, so earlier traffic does not shift the indexes.
            var before = ChartFixture.WaitForMessages(0).Count;
            foreach (var model in models)
            {
                await chart.Service.SendMessage(model);
            }

            return ChartFixture.WaitForMessages(before + models.Length).Skip(before).ToList();
        }

        [Fact]
        public void StartedLinkLaunchesTheChartWithTheCultureAndTheChartConnects()
        {
            Assert.True(chart.StartedBeforeOpening);
            Assert.True(chart.Opened);
            // Index 0 holds the culture line because received.txt was deleted in the fixture
            // before the first chart started.
            Assert.Equal("culture de-DE", ChartFixture.Lines()[0]);
            Assert.True(chart.Service.IsConnected());
        }

        [Fact]
        public void MessageQueuedBeforeTheChartConnectsArrivesOnceItDoes()
        {
            Assert.False(chart.ConnectedBeforeOpening);
            var queued = chart.QueuedArrived.First();
            Assert.Equal(1, (int)queued["ConfigurerMessageType"]);
            Assert.Equal(chart.Device.Id, (Guid)queued["DeviceId"]);
            Assert.Equal("Queued", (string)queued["UserDeviceName"]);
        }

        [Fact]
        public async Task RenameRemoveResizePositionCloseAndReplacedConnectionEachArriveAsTheirMessage()
        {
            var device = ChartFixture.NewOfflineDevice("TRM");
            device.UserDeviceName = "Boiler 2";
            var other = Guid.NewGuid();
            var replaced = ProtocolDevices.ModbusTcp();

            var arrived = await Send(
                new UpdateDeviceModel(device),
                new RemoveDevicesModel(new HashSet<Guid> { device.Id, other }),
                new ChangeWindowSizeModel(width: 800, height: 600, top: 10, left: 20, windowState: 2, true),
                new PositionModel(30, 40),
                new CloseChartModel(false),
                new UpdateDeviceConnectionModel(replaced));

            // Message types follow the send order: update 1, remove 2, window size 3, position 5,
            // close 6, connection 7. AddParameterModel arrives as 0 in the next test.
            Assert.Equal(new[] { 1, 2, 3, 5, 6, 7 }, arrived.Select(m => (int)m["ConfigurerMessageType"]));
            Assert.Equal(device.Id, (Guid)arrived[0]["DeviceId"]);
            Assert.Equal("TRM", (string)arrived[0]["DeviceName"]);
            Assert.Equal("Boiler 2", (string)arrived[0]["UserDeviceName"]);
            Assert.Equal(new[] { device.Id, other }, arrived[1]["DeviceIds"].Select(t => (Guid)t));
            // DeepEquals compares the whole window message, so an extra or missing property fails
            // too. The last constructor argument arrives as IsExitFromFullScreen, and on failure
            // the received JSON is shown.
            Assert.True(JToken.DeepEquals(new JObject
            {
                ["ConfigurerMessageType"] = 3, ["IsExitFromFullScreen"] = true, ["Height"] = 600, ["Width"] = 800,
                ["Top"] = 10, ["Left"] = 20, ["State"] = 2
            }, arrived[2]), arrived[2].ToString());
            Assert.Equal(30, (int)arrived[3]["Top"]);
            Assert.Equal(40, (int)arrived[3]["Left"]);
            Assert.False((bool)arrived[4]["ConfirmationRequired"]);
            Assert.Equal(replaced.Id, (Guid)arrived[5]["DeviceMessage"]["Id"]);
            // The replaced connection arrives as a whole device message whose connection carries
            // the Modbus TCP port.
            Assert.Equal(ProtocolDevices.ModbusTcpPort, (int)arrived[5]["DeviceMessage"]["DeviceConnection"]["Port"]);
        }

        /// <summary>
        /// Finds a parameter by name among all of the device's parameters; Single throws if the
        /// name is absent or repeated.
        /// </summary>
        private static Parameter Get(Device device, string name) => device.AllDeviceParameters.Single(p => p.Name == name);

        [Fact]
        public async Task AddsAParameterOfEachProtocolWithItsDeviceConnectionAndDecodingData()
        {
            var modbus = ProtocolDevices.ModbusTcp();
            var jalmenex = ProtocolDevices.JalmenexSerial();
            var hart = ProtocolDevices.HartSerial();
            var mx = ProtocolDevices.MxSerial();

            var arrived = await Send(
                new AddParameterModel(modbus, Get(modbus, "Level")),
                new AddParameterModel(modbus, Get(modbus, "Mode")),
                new AddParameterModel(jalmenex, Get(jalmenex, "t.in")),
                new AddParameterModel(jalmenex, Get(jalmenex, "r.oe")),
                new AddParameterModel(hart, Get(hart, "PV")),
                new AddParameterModel(mx, Get(mx, "Temperature")));

            Assert.All(arrived, m => Assert.Equal(0, (int)m["ConfigurerMessageType"]));
            var devices = arrived.Select(m => m["DeviceMessage"]).ToList();
            var parameters = arrived.Select(m => m["ParameterMessage"]).ToList();
            // CommunicationProtocol follows each parameter's device: both Modbus TCP parameters
            // give 0, both Jalmenex 2, HART 1 and Mx 3.
            Assert.Equal(new[] { 0, 0, 2, 2, 1, 3 }, devices.Select(d => (int)d["CommunicationProtocol"]));
            Assert.Equal(modbus.Id, (Guid)devices[0]["Id"]);

            // Modbus TCP: unit address, TCP connection, register, read command, converter data.
            Assert.Equal(1, (int)devices[0]["ModbusAddress"]);
            // The whole connection object must match exactly these three properties.
            // ConnectionType is 1 for TCP here, against 0 for the serial line below.
            Assert.True(JToken.DeepEquals(JObject.Parse("{'Port':15702,'Address':'127.0.0.1','ConnectionType':1}"), devices[0]["DeviceConnection"]));
            Assert.Equal(0x1A, (int)parameters[0]["ModbusAddress"]);
            Assert.Equal(2, (int)parameters[0]["ModbusReadCommand"]);
            Assert.False((bool)parameters[0]["IsLittleEndianWords"]);
            // DefaultValue arrives as text even for the float: "1.5".
            Assert.Equal("1.5", (string)parameters[0]["DefaultValue"]);
            Assert.True(JToken.DeepEquals(JObject.Parse("{'ValueType':'Float 32','DataLength':4}"), parameters[0]["ModbusConverterData"]));
            Assert.Equal(3, (int)parameters[1]["ModbusReadCommand"]);
            Assert.True(JToken.DeepEquals(JObject.Parse("{'0':'stop','1':'run'}"), parameters[1]["ModbusConverterData"]["PossibleValues"]));

            // Jalmenex on a serial line: address and its length, the line, hash and type.
            Assert.Equal(16, (int)devices[2]["Address"]);
            Assert.Equal(8, (int)devices[2]["AddressLengthType"]);
            Assert.True(JToken.DeepEquals(JObject.Parse(
                "{'SerialPort':'/tmp/ChartLink.Tests/jalmenex','Address':'16','BaudRate':9600,'Parity':0,'DataBits':8,'StopBits':1,'ConnectionType':0}"),
                devices[2]["DeviceConnection"]));
            Assert.Equal("t.in", (string)parameters[2]["Hash"]);
            Assert.Equal(0, (int)parameters[2]["JalmenexType"]);
            Assert.Equal(4, (int)parameters[2]["DataLength"]);
            Assert.Equal(5, (int)parameters[3]["JalmenexType"]);
            Assert.Equal("off", (string)parameters[3]["DefaultValue"]);
            Assert.True(JToken.DeepEquals(JObject.Parse("{'0':'off','1':'on'}"), parameters[3]["JalmenexConverterData"]["PossibleValues"]));

            // HART: the line with its polling address, read command 1 and the value it reads.
            Assert.Equal("2", (string)devices[4]["DeviceConnection"]["Address"]);
            Assert.Equal(1200, (int)devices[4]["DeviceConnection"]["BaudRate"]);
            // The HART device message must include a shared read buffer holding a Command1Buffer.
            Assert.NotNull(devices[4]["SharedReadBuffer"]["Command1Buffer"]);
            Assert.Equal(1, (int)parameters[4]["HartReadCommand"]);
            Assert.Equal((int)HartParameter.PrimaryVariableValue, (int)parameters[4]["ReadParameter"]);

            // Mx (auto-detect): unit address, register and words, the float's error-code texts.
            Assert.Equal(5, (int)devices[5]["ModbusAddress"]);
            Assert.Equal("/tmp/ChartLink.Tests/mx", (string)devices[5]["DeviceConnection"]["SerialPort"]);
            Assert.Equal(0x30, (int)parameters[5]["ModbusRegistry"]);
            Assert.Equal(2, (int)parameters[5]["WordsLength"]);
            var decoding = parameters[5]["AutodetectConverterData"];
            Assert.Equal("Float 32", (string)decoding["ValueType"]);
            Assert.Equal(4, (int)decoding["DataLength"]);
            // Error code texts are keyed by the code as a string: "247" maps to entry 247 of
            // ErrorCodeStringCollection.Strings.
            Assert.Equal(ErrorCodeStringCollection.Strings[247], (string)decoding["ErrorCodeStringCollection"]["247"]);
        }

        [Fact]
        public async Task DeviceOfAnUnknownProtocolIsRefusedAndNothingIsSent()
        {
            var offline = ProtocolDevices.ModbusOffline();
            var before = ChartFixture.WaitForMessages(0).Count;

            // The offline protocol has no resolver, so SendMessage throws. The PositionModel sent
            // next must be the only new message (type 5), which shows the refused one never
            // reached the chart.
            await Assert.ThrowsAsync<DeviceResolverNotFoundException>(() =>
                chart.Service.SendMessage(new AddParameterModel(offline, Get(offline, "Level"))));

            await chart.Service.SendMessage(new PositionModel(1, 2));
            var after = ChartFixture.WaitForMessages(before + 1);
            Assert.Equal(before + 1, after.Count);
            Assert.Equal(5, (int)after.Last()["ConfigurerMessageType"]);
        }

        [Fact]
        public void ChartThatWentAwayIsWaitedForAndARestartedOneGetsTheQueuedMessage()
        {
            // Under Mono the chart runs as mono-sgen, so it is found by the id it records.
            var chartProcess = Process.GetProcessById(int.Parse(ChartFixture.Lines().Last(l => l.StartsWith("pid ")).Substring(4)));
            chartProcess.Kill();
            chartProcess.WaitForExit();

            var deadline = DateTime.Now.AddSeconds(30);
            // Polls every 50 ms for up to 30 s until the service notices the lost connection.
            while (chart.Service.IsConnected() && DateTime.Now < deadline)
            {
                Thread.Sleep(50);
            }

            Assert.False(chart.Service.IsConnected());
            var before = ChartFixture.WaitForMessages(0).Count;
            var device = ChartFixture.NewOfflineDevice("TRM");
            device.UserDeviceName = "After restart";

            // The update is queued before a new chart connects; OpenChart returns once a new pid
            // line appears.
            Assert.True(ChartFixture.OpenChart(chart.Service, new UpdateDeviceModel(device)));

            var arrived = ChartFixture.WaitForMessages(before + 1).Skip(before).ToList();
            Assert.NotEmpty(arrived);
            // Every message past the baseline carries the new name, so none of the earlier traffic
            // is replayed to the restarted chart.
            Assert.All(arrived, m => Assert.Equal("After restart", (string)m["UserDeviceName"]));
            Assert.True(chart.Service.IsConnected());
        }
    }
}
