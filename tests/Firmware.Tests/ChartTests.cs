/*
 * Checks that the update-device command depends on the chart link: it can run with the devices
 * online and selected, and it is refused once the chart program has connected. The chart process
 * writes its pid to received.txt, and that pid is used to kill the process whether the assert
 * passes or not.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using FenleLix.Localization.Properties;
using FenleLix.ViewModels;
using Jalmenex.GraphicsUtility.Models;
using Jalmenex.GraphicsUtility.Services;
using Xunit;

namespace Firmware.Tests
{
    public class ChartTests
    {
        /// <summary>
        /// The update button is refused while the chart program (the stand-in GraphicsUtility.App
        /// beside the tests) is connected to the configurer's chart link, and allowed before.
        /// </summary>
        [Fact]
        public async Task AnUpdateIsRefusedWhileTheChartIsConnected()
        {
            using (var standIn = new MxStandIn())
            {
                var configurer = new Configurer(await standIn.Read());
                var main = configurer.Main;
                // Each device's online state is brought up to date before the command is asked.
                foreach (var device in main.DevicesWithoutGroup)
                    await device.CheckIsOnline();
                // SelectedDevices is set through its backing field to all ungrouped devices.
                Configurer.Set(main, "<SelectedDevices>k__BackingField", new ObservableCollection<DeviceViewModel>(main.DevicesWithoutGroup));
                var button = main.ServicesDeviceItems.Single(item => item.Title == Resources.UpdateDeviceTxt);
                Assert.True(button.Command.CanExecute(null));

                var chart = (GraphicsUtilityCommunicationService) main.GraphicsUtilityCommunicationService;
                var received = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "received.txt");
                // An old received.txt is removed so that the pid read in the finally block is the
                // one from this run.
                File.Delete(received);
                chart.Start();
                Assert.True(chart.OpenChart(new UpdateDeviceModel(main.DevicesWithoutGroup.First().Device)));
                // Until polls for up to 20 seconds and returns without failing, so if the chart
                // never connects, the assert below decides the outcome.
                await Configurer.Until(() => chart.IsConnected());
                try
                {
                    Assert.False(button.Command.CanExecute(null));
                }
                finally
                {
                    // The line "pid N" is located, and Substring(4) strips "pid " to leave N.
                    var pid = File.ReadAllLines(received).First(l => l.StartsWith("pid ")).Substring(4);
                    Process.GetProcessById(int.Parse(pid)).Kill();
                }
            }
        }
    }
}
