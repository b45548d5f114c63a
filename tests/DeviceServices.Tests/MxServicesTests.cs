using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Configurer.CommonObjects.ArchiveClasses;
using Configurer.CommonObjects.CommunicationClasses;
using Configurer.CommonObjects.Exceptions;
using Configurer.CommonObjects.Services;
using Jalmenex.Common.Tools.Crypto;
using System.Net;
using MxCommunicationTcp.InfrastructureLayer.Details;
using Xunit;

namespace DeviceServices.Tests
{
    public class MxServicesTests
    {
        /// <summary>The TCP plug-in's read of a device, as its search does.</summary>
        private static Task<Configurer.CommonObjects.ProjectClasses.Device> Find(int port, string password = "") =>
            new ReadConfigurationService().ReadConfigurationAsync(IPAddress.Loopback, port, 1, password, CancellationToken.None);

        [Fact]
        public async Task PasswordIsSetChangedAndResetAndAWrongOldOneIsRefused()
        {
            using (var standIn = new MxStandIn())
            {
                var device = await Find(standIn.Port);
                var communication = device.DeviceCommunication;
                var service = communication.GetService<IPasswordService>();

                // The old password is empty because none is set yet.
                await service.UpdatePassword("secret", "");

                // Found without its tree, asking for the password.
                Assert.Equal(Configurer.CommonObjects.DeviceInfoClasses.ErrorLevel.AuthenticationRequired, Assert.Single((await Find(standIn.Port)).Statuses).ErrorLevel);
                // With the password, the tree is read and holds exactly one parameter, Setpoint.
                Assert.Equal("Setpoint", (await Find(standIn.Port, "secret")).AllDeviceParameters.Single().Name);
                // The communication the password was set through still reports Online.
                Assert.Equal(DeviceOnlineStatus.Online, await communication.CheckIsOnline());

                // A wrong old password is refused with ArgumentException, and "secret" stays in
                // force, as the next call shows.
                await Assert.ThrowsAsync<ArgumentException>(() => service.UpdatePassword("other", "wrong"));
                await service.UpdatePassword("other", "secret");
                await Find(standIn.Port, "other");

                // The configurer's unlock: the device's key verifies the password and hands it to
                // the session, with which the online check reads the device again.
                device.Key = new CryptoService().GenerateHash("other");
                service.CurrentSessionPassword = null;
                standIn.Device.SetMxString(0xF084, "7654321");
                // With the session password cleared and the string at 0xF084 changed, the online
                // check reports Offline.
                Assert.Equal(DeviceOnlineStatus.Offline, await communication.CheckIsOnline());
                Assert.True(device.VerifyPassword("other"));
                // VerifyPassword handed the password to the session, so the next check no longer
                // reports Offline.
                Assert.NotEqual(DeviceOnlineStatus.Offline, await communication.CheckIsOnline());

                // An empty new password removes the protection, so Find with no password reads the
                // device again.
                await service.UpdatePassword("", "other");
                await Find(standIn.Port);
            }
        }

        [Fact]
        public async Task PasswordAndArchiveOfAnUnreachableDeviceFailAsOffline()
        {
            int port;
            IDeviceCommunication communication;
            // One column T and one row are enough to give the device an archive and so an archive
            // service.
            using (var standIn = new MxStandIn(new[] {"T", "2026-01-01T00:00:00;1"}))
            {
                port = standIn.Port;
                // The simulated device is disposed when the block ends, so its port no longer
                // answers when the services are called.
                communication = (await Find(port)).DeviceCommunication;
            }

            var e = await Assert.ThrowsAsync<DeviceOfflineException>(() => communication.GetService<IPasswordService>().UpdatePassword("a", ""));
            // The exception carries the device address as the loopback IP and port.
            Assert.Equal("127.0.0.1:" + port, e.DeviceAddress);
            await Assert.ThrowsAsync<DeviceOfflineException>(() => communication.GetService<IArchiveService>().ReadArchive("x"));
        }

        [Fact]
        public async Task ArchiveIsReadFromTheDeviceIntoCsv()
        {
            // The header line names the columns, and each following line holds a timestamp and
            // semicolon-separated values; the rows are out of time order and the third has an
            // empty Pressure.
            using (var standIn = new MxStandIn(new[]
            {
                "Temperature;Pressure",
                "2026-12-13T10:00:00;21.5;1.25",
                "2026-12-13T10:01:00;22;",
                "2026-12-13T09:59:00;20.75;1.5"
            }))
            {
                var communication = (await Find(standIn.Port)).DeviceCommunication;

                var archive = await communication.GetService<IArchiveService>().ReadArchive("MX-210 127.0.0.1");

                Assert.Equal("MX-210 127.0.0.1", archive.Source);
                Assert.Equal(new[] {"Temperature", "Pressure"}, archive.AllParameters);
                // Values is keyed by time in ascending order, 09:59, 10:00, 10:01, whatever the
                // order in the file.
                Assert.Equal(new[] {new DateTime(2026, 12, 13, 9, 59, 0), new DateTime(2026, 12, 13, 10, 0, 0), new DateTime(2026, 12, 13, 10, 1, 0)},
                    archive.Values.Keys);
                var last = archive.Values[new DateTime(2026, 12, 13, 10, 1, 0)].ToList();
                // Values are formatted by float.ToString in the current culture, so the expected
                // text is built the same way; the empty cell comes back as an empty value.
                Assert.Equal(new[] {22f.ToString(), ""}, last.Select(v => v.Value));
                // A present value is marked GeneralGood and a missing one GeneralBad.
                Assert.Equal(new[] {Archive.GeneralGood, Archive.GeneralBad}, last.Select(v => v.Commentary));
                var csv = Encoding.UTF8.GetString(archive.SerializeArchive()).Split(new[] {Environment.NewLine}, StringSplitOptions.RemoveEmptyEntries);
                // One header line plus three data rows remain after empty entries are removed.
                Assert.Equal(4, csv.Length);
                // csv[2] is the second data row, 10:00, which holds 21.5.
                Assert.Contains(21.5f.ToString(), csv[2]);
            }
        }

        [Fact]
        public async Task ServicesFollowTheDeviceProgram()
        {
            // One device without the archive container and one with it, on two ports, show that
            // services follow the device program.
            using (var plain = new MxStandIn())
            using (var withArchive = new MxStandIn(new[] {"T", "2026-01-01T00:00:00;1"}))
            {
                var first = (await Find(plain.Port)).DeviceCommunication;
                var withArchiveDevice = await Find(withArchive.Port);
                var second = withArchiveDevice.DeviceCommunication;

                var archiveOptions = withArchiveDevice.AllDeviceParameters.Select(p => string.Join(",", p.Options.Select(o => o.Name)));
                // One entry per parameter in tree order: Setpoint has no options, then come
                // Period, Files, Volume and Archived from the archive container.
                Assert.Equal(new[] {"", "ArchivingPeriodOption", "ArchiveFilesAmountOption", "ArchiveVolumeOption", "ArchiveOption"}, archiveOptions);
                // Without the archive container there is no archive service, while calibration
                // exists on the plain device.
                Assert.Null(first.GetService<IArchiveService>());
                Assert.NotNull(second.GetService<IArchiveService>());
                Assert.NotNull(first.GetService<ICalibrationService>());
                // The password service allows up to 32 characters.
                Assert.Equal(32, first.GetService<IPasswordService>().MaxPasswordLength);
            }
        }

        [Fact]
        public async Task GatewayModeAndRoutingTableRecordsAreWrittenAndReadBack()
        {
            using (var standIn = new MxStandIn(gateway: true))
            {
                var device = await Find(standIn.Port);
                var communication = device.DeviceCommunication;
                var service = communication.GetService<IUniversalGatewayService>();
                Assert.NotNull(communication.GetService<ISnifferService>());
                // Exactly one routes count option exists among the parameters, and it reports 2.
                Assert.Equal(2, device.AllDeviceParameters.SelectMany(p => p.Options).OfType<Configurer.CommonObjects.Options.UniversalGatewayRoutesCountOption>().Single().RoutesCount);

                // Master configuration 1 is written to the Mode register 0x40.
                await service.SetMasterConfiguration(1);
                await service.WriteRoutingTableRecord("G;01;S;1;02", 1);
                // An empty record clears record 2.
                await service.WriteRoutingTableRecord("", 2);

                Assert.Equal(1, standIn.Device.Value("holding", 0x40));
                // Route1 starts at 0x50 + 1 × 32 = 0x70; its first register holds the first two
                // characters, 'G' in the low byte and ';' in the high byte.
                Assert.Equal('G' | ';' << 8, standIn.Device.Value("holding", 0x70));
                Assert.Equal("G;01;S;1;02", await service.ReadRoutingTableRecord(1));
                Assert.Equal("", await service.ReadRoutingTableRecord(2));
                Assert.Equal(new[] {2, 64}, new[] {service.EthernetMasterMask, service.UartMasterMask});
                // A 65-character record is one more than a record's 64 and is refused.
                await Assert.ThrowsAsync<ArgumentException>(() => service.WriteRoutingTableRecord(new string('x', 65), 0));
            }
        }

        [Fact]
        public async Task ServicesAreSavedWithTheProjectAndWorkAfterOpening()
        {
            // Archive and gateway are both on, so every service kind is in the saved project.
            using (var standIn = new MxStandIn(new[] {"T", "2026-01-01T00:00:00;1"}, true))
            {
                var project = new Configurer.CommonObjects.ProjectClasses.Project();
                project.AddDevice(await Find(standIn.Port));
                // The serializer must know the connection and TCP communication types to write and
                // read the device's communication, so they are registered before GetKnownTypes.
                Configurer.CommonObjects.ProjectClasses.Project.AddKnownTypes(CommonMxCommunication.DeviceModbusConnection.KnownTypes.Concat(new[] {typeof(MxCommunicationTcp.MxTcpDeviceCommunication)}));
                var types = project.GetKnownTypes().ToArray();

                // Serializing and deserializing in memory with the same known types, as saving and
                // opening a project do.
                var opened = (Configurer.CommonObjects.ProjectClasses.Project) Jalmenex.Common.Tools.Serialization.Serialization.Deserialize(
                    Jalmenex.Common.Tools.Serialization.Serialization.Serialize(project, types), typeof(Configurer.CommonObjects.ProjectClasses.Project), types);

                var communication = opened.Devices.Single().DeviceCommunication;
                // The reopened communication still reads the archive, with its one column T.
                Assert.Equal("T", (await communication.GetService<IArchiveService>().ReadArchive("s")).AllParameters.Single());
                await communication.GetService<IUniversalGatewayService>().WriteRoutingTableRecord("R", 0);
                Assert.Equal("R", await communication.GetService<IUniversalGatewayService>().ReadRoutingTableRecord(0));
                await communication.GetService<IPasswordService>().UpdatePassword("p", "");
                // Find with "p" checks that the password set through the reopened project reached
                // the device.
                await Find(standIn.Port, "p");
                Assert.NotNull(communication.GetService<ICalibrationService>());
            }
        }
    }
}
