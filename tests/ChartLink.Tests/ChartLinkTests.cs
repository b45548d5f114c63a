using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Configurer.CommonObjects.CommunicationClasses;
using Configurer.CommonObjects.ProjectClasses;
using Configurer.CommonObjects.Services;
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
        public static readonly string Received = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "received.txt");

        public ChartFixture()
        {
            File.Delete(Received);
            Device = NewOfflineDevice("TRM");
            Service = new GraphicsUtilityCommunicationService();
            Service.Start();
            StartedBeforeOpening = Service.IsStarted();

            var culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                Device.UserDeviceName = "Queued";
                ConnectedBeforeOpening = Service.IsConnected();
                Opened = Service.OpenChart(new UpdateDeviceModel(Device));
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }

            QueuedArrived = WaitForMessages(1);
        }

        public GraphicsUtilityCommunicationService Service { get; }
        public Device Device { get; }
        public bool StartedBeforeOpening { get; }
        public bool ConnectedBeforeOpening { get; }
        public bool Opened { get; }
        public List<JObject> QueuedArrived { get; }

        public static Device NewOfflineDevice(string name) =>
            new Device(null, new DeviceOfflineCommunication(new Dictionary<string, IDeviceService>(), null, null, "Offline", "1.0"), name);

        public static string[] Lines()
        {
            using (var stream = new FileStream(Received, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                return new StreamReader(stream).ReadToEnd().Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
            }
        }

        /// <summary>
        /// Messages the chart has recorded, once there are at least <paramref name="count"/>.
        /// </summary>
        public static List<JObject> WaitForMessages(int count)
        {
            var deadline = DateTime.Now.AddSeconds(30);
            while (true)
            {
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

    public class ChartLinkTests : IClassFixture<ChartFixture>
    {
        private readonly ChartFixture chart;

        public ChartLinkTests(ChartFixture chart)
        {
            this.chart = chart;
        }

        private async Task<List<JObject>> Send(params GraphicsCommunicationModelBase[] models)
        {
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
        public async Task RenameRemoveResizePositionAndCloseEachArriveAsTheirMessage()
        {
            var device = ChartFixture.NewOfflineDevice("TRM");
            device.UserDeviceName = "Boiler 2";
            var other = Guid.NewGuid();

            var arrived = await Send(
                new UpdateDeviceModel(device),
                new RemoveDevicesModel(new HashSet<Guid> { device.Id, other }),
                new ChangeWindowSizeModel(width: 800, height: 600, top: 10, left: 20, windowState: 2, true),
                new PositionModel(30, 40),
                new CloseChartModel(false));

            Assert.Equal(new[] { 1, 2, 3, 5, 6 }, arrived.Select(m => (int)m["ConfigurerMessageType"]));
            Assert.Equal(device.Id, (Guid)arrived[0]["DeviceId"]);
            Assert.Equal("TRM", (string)arrived[0]["DeviceName"]);
            Assert.Equal("Boiler 2", (string)arrived[0]["UserDeviceName"]);
            Assert.Equal(new[] { device.Id, other }, arrived[1]["DeviceIds"].Select(t => (Guid)t));
            Assert.True(JToken.DeepEquals(new JObject
            {
                ["ConfigurerMessageType"] = 3, ["IsExitFromFullScreen"] = true, ["Height"] = 600, ["Width"] = 800,
                ["Top"] = 10, ["Left"] = 20, ["State"] = 2
            }, arrived[2]), arrived[2].ToString());
            Assert.Equal(30, (int)arrived[3]["Top"]);
            Assert.Equal(40, (int)arrived[3]["Left"]);
            Assert.False((bool)arrived[4]["ConfirmationRequired"]);
        }
    }
}
