using System;
using System.Collections.Generic;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Configurer.CommonObjects.ConfigurationClasses;
using Configurer.CommonObjects.ProjectClasses;
using DevExpress.Mvvm;
using FenleLix.Classes;
using FenleLix.Factories;
using WatchCommonAccessLibrary;
using WatchCommonAccessLibrary.Messages;
using WatchModule.DevExpressControls;
using WatchModule.DevExpressControls.ViewModels;
using Xunit;

namespace TreeWatch.Tests
{
    public class WatchTests
    {
        /// <summary>
        /// Single throws if the device has no parameter of that name, or more than one.
        /// </summary>
        private static Parameter Get(Device device, string name) => device.AllDeviceParameters.Single(p => p.Name == name);

        /// <summary>
        /// As the configurer's WatchViewModel.AddParameter makes it.
        /// </summary>
        private static Watchable Watch(Device device, string name, IWatchableCommunication communication, string source) =>
            new Watchable(Get(device, name), source, communication, new WatchTypeValueFactory());

        /// <summary>
        /// The list the exported module's CreateNewWatch puts behind its IWatch (Watch itself is
        /// the WPF side: its WatchView does not load under Mono).
        /// </summary>
        private static WatchListViewModel NewWatchList()
        {
            // Composes the module from a catalog holding only WatchPlugin and checks that it is
            // the export of IWatchModule. The list itself is created separately.
            var module = new CompositionContainer(new TypeCatalog(typeof(WatchPlugin))).GetExportedValue<IWatchModule>();
            Assert.IsType<WatchPlugin>(module);
            return new WatchListViewModel();
        }

        [Fact]
        public async Task WatchReadsAtTheSavedDelayUntilPausedAndWritesTheEditedValue()
        {
            // Setpoint, Mode and Address start at 120, 1 and 5.
            var (standIn, port) = Host.StartStandIn((10, 120), (11, 1), (12, 5));
            using (standIn)
            {
                var device = Host.NewDevice(standIn, port);
                // Each watch cycle reads Setpoint (holding 10) once.
                List<DateTime> Reads() => standIn.Requests.Where(request => request.Reads(10)).Select(request => request.Time).ToList();
                var communication = new WatchCommunication(device, null);
                var setpoint = Watch(device, "Setpoint", communication, "TRM Address: 1");
                var mode = Watch(device, "Mode", communication, "TRM Address: 1");
                var watch = NewWatchList();
                // The delay is set before StartWatch. The gap check below allows 20 ms of slack
                // under these 300 ms.
                WatchDelayWrapper.Value = "300";

                // Setpoint is added twice. The later check for two rows shows the duplicate is
                // dropped.
                watch.Add(new IWatchable[] { setpoint, mode, setpoint });
                watch.StartWatch();
                // Three reads give at least two gaps to check.
                Assert.True(SpinWait.SpinUntil(() => Reads().Count >= 3, 10000));
                watch.PauseWatch();
                // The wait lets a cycle already in flight finish before the count is taken. The
                // 700 ms that follow span two more delays, so no read may be added in that time.
                await Task.Delay(400);
                var reads = Reads();
                await Task.Delay(700);

                Assert.Equal(2, watch.Rows.Count);
                Assert.All(reads.Zip(reads.Skip(1), (a, b) => b - a), gap => Assert.True(gap.TotalMilliseconds >= 280));
                Assert.Equal(reads.Count, Reads().Count);
                Assert.Equal(120UL, setpoint.Value.ModelValue);
                Assert.Equal(1UL, mode.Value.ModelValue);

                // The write must land in register 11 and set ValueToWrite to 4. The read value
                // stays 1, since the paused list does not reread it.
                await watch.Write(mode, new SimpleValue(4UL));

                Assert.Equal(4UL, mode.ValueToWrite.ModelValue);
                Assert.Equal(4, standIn.Value("holding", 11));
                Assert.Equal(1UL, mode.Value.ModelValue);

                // Rows are removed by watchable Id, which leaves only Mode.
                watch.Remove(new[] { setpoint.Id });
                Assert.Same(mode, watch.Rows.Single().Watchable);
            }
        }

        [Fact]
        public void DeviceRenameReachesItsWatchablesOnly()
        {
            var (standIn, port) = Host.StartStandIn((10, 120), (11, 1), (12, 5));
            using (standIn)
            {
                var device = Host.NewDevice(standIn, port);
                var communication = new WatchCommunication(device, null);
                var renamed = Watch(device, "Setpoint", communication, "TRM Address: 1");
                // A different source string, so the rename below must leave it untouched.
                var other = Watch(device, "Mode", communication, "TRM Address: 2");
                var watch = NewWatchList();
                watch.Add(new IWatchable[] { renamed, other });

                Messenger.Default.Send(new RefreshWatchableSourceMessage("TRM Address: 1", "Boiler (TRM) Address: 1"));

                Assert.Equal("Boiler (TRM) Address: 1", renamed.Source);
                Assert.Equal("TRM Address: 2", other.Source);
            }
        }
    }
}
