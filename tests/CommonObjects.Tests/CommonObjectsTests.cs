/*
 * Exercises the configurer's common objects on a small in-memory device. A project holding the
 * device is serialized, zipped and reopened. Edits are validated, and an invalid edit blocks
 * writes. Values are copied through the clipboard and restored from a backup. An archive is
 * exported as CSV, and a localized names file is parsed. A password-protected device checks
 * passwords through its communication's password service, and fix-point text and enum equality are
 * checked. NewDevice builds a fresh device for each test, so edits never leak between tests.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Configurer.CommonObjects.ArchiveClasses;
using Configurer.CommonObjects.CommunicationClasses;
using Configurer.CommonObjects.ConfigurationClasses;
using Configurer.CommonObjects.DataParsers;
using Configurer.CommonObjects.DataValidators;
using Configurer.CommonObjects.Exceptions;
using Configurer.CommonObjects.Interfaces;
using Configurer.CommonObjects.Options;
using Configurer.CommonObjects.ProjectClasses;
using Configurer.CommonObjects.Services;
using Configurer.CommonObjects.ValueTypes;
using Jalmenex.Common.Tools.Crypto;
using Jalmenex.Common.Tools.Serialization;
using Xunit;
using Attribute = Configurer.CommonObjects.ConfigurationClasses.Attribute;
using Enum = Configurer.CommonObjects.ValueTypes.Enum;

namespace CommonObjects.Tests
{
    public class CommonObjectsTests
    {
        /// <summary>
        /// Shared items Off 0, Auto 1 and Manual 2. The Mode validator lists only the first two, so
        /// Manual is refused as not in the list.
        /// </summary>
        private static readonly List<Enum> Modes = new List<Enum> { new Enum("Off", 0), new Enum("Auto", 1), new Enum("Manual", 2) };

        /// <summary>
        /// Every parameter gets the id array {0}, no attributes, the given options, and the same
        /// text for both name arguments.
        /// </summary>
        private static Parameter NewParameter(string name, ElementType type, object value, ParameterCatalogue parent, IValidator validator,
            AccessRights rights = AccessRights.ReadWrite, params IOption[] options) =>
            new Parameter(name, name, new[] { 0 }, rights, type, new Attribute[0], options, null, value, parent, validator);

        /// <summary>
        /// Device "TRM" with Settings (Setpoint float 0..100, Mode enum Off..Auto) and Settings.Network (Name string of 4).
        /// </summary>
        private static Device NewDevice(IDeviceCommunication communication = null, AccessRights rights = AccessRights.ReadWrite, object key = null)
        {
            // Each catalogue gets its parent through the constructor (null for the root, root for
            // Network), and Network is also added to the root's sub-catalogues, so both links are
            // set here.
            var root = new ParameterCatalogue("Settings", "1", new[] { 0 }, null, null, null, new IOption[0], AccessRights.ReadWrite);
            var network = new ParameterCatalogue("Network", "2", new[] { 0 }, null, null, root, new IOption[0], AccessRights.ReadWrite);
            root.SubCatalogues.Add(network);
            root.Parameters.Add(NewParameter("Setpoint", ElementType.Float, 20f, root, new NumericValidator<float>(0f, 100f), rights, new AdditionalIdOption("sp")));
            root.Parameters.Add(NewParameter("Mode", ElementType.Enum, new EnumValue(Modes, Modes[0]), root, new EnumValidator(Modes[0], Modes[1])));
            network.Parameters.Add(NewParameter("Name", ElementType.String, "dev", network, new BaseStringValidator(4)));
            // Linked has a LinkedValueValidator, and 1000 is later accepted as an edit, unlike the
            // range-checked Setpoint.
            network.Parameters.Add(NewParameter("Linked", ElementType.Signed, 3L, network, new LinkedValueValidator()));
            var services = new Dictionary<string, IDeviceService>();
            // Offline communication with an empty service dictionary unless another is passed. A
            // key, when given, goes in as cryptoKey and makes the device password protected, as
            // the password test shows.
            return new Device(root, communication ?? new DeviceOfflineCommunication(services, null, null, "Offline", "1.0"), "TRM", cryptoKey: key);
        }

        private static Parameter Get(Device device, string name) => device.AllDeviceParameters.Single(p => p.Name == name);

        [Fact]
        public void ProjectIsSavedAndOpenedBackEqual()
        {
            var project = new Project();
            project.AddDevice(NewDevice());
            var mode = Get(project.Devices.First(), "Mode");
            mode.Value = new EnumValue(Modes, Modes[1]);

            // Serialized with the project's own known types and zipped, then unzipped and
            // deserialized with the same list. The asserts below check that the device, catalogues
            // and values survive.
            var file = FileZipping.Zip(Serialization.Serialize(project, project.GetKnownTypes().ToArray()));
            var opened = (Project)Serialization.Deserialize(FileZipping.Unzip(file), typeof(Project), project.GetKnownTypes().ToArray());

            var device = opened.Devices.Single();
            Assert.Equal("TRM", device.DeviceName);
            Assert.Equal("Offline", device.DeviceCommunication.ProtocolName);
            // After opening, the communication points back to its own device, so that link is
            // restored on deserialization.
            Assert.Same(device, device.DeviceCommunication.CurrentDevice);
            Assert.Equal("Network", device.RootParameterCatalogue.SubCatalogues.Single().Name);
            Assert.Equal(20f, Get(device, "Setpoint").Value);
            Assert.Equal(new EnumValue(Modes, Modes[1]), Get(device, "Mode").Value);
            Assert.Equal("dev", Get(device, "Name").Value);
            // FullName starts below the root catalogue: Network.Name, without Settings.
            Assert.Equal("Network.Name", Get(device, "Name").FullName);
            // GetRange returns the validator's bounds, 0 and 100, as a pair of objects.
            Assert.Equal(Tuple.Create<object, object>(0f, 100f), Get(device, "Setpoint").GetRange());
        }

        [Fact]
        public async Task EditedValuesAreValidatedAndAnInvalidEditRefusesTheWrite()
        {
            var device = NewDevice();
            var setpoint = Get(device, "Setpoint");

            // A valid edit sets EditedStatus and IsChanged. An edit over 100 sets ErrorStatus and
            // error text, and WriteParameters then throws ParameterErrorValueException until the
            // value is valid again.
            setpoint.Value = 50f;
            Assert.False(setpoint.IsValueError);
            Assert.IsType<EditedStatus>(setpoint.Status);
            Assert.True(setpoint.IsChanged);

            setpoint.Value = 150f;
            Assert.True(setpoint.IsValueError);
            Assert.IsType<ErrorStatus>(setpoint.Status);
            Assert.Equal("The value must not be greater than 100", setpoint.ErrorText);
            await Assert.ThrowsAsync<ParameterErrorValueException>(() => device.WriteParameters());

            setpoint.Value = 60f;
            // Once every value is valid, the offline communication reports Success for the write.
            Assert.Equal(ReadWriteStatus.Success, (await device.WriteParameters()).Status);

            var mode = Get(device, "Mode");
            mode.Value = new EnumValue(Modes, Modes[2]);
            Assert.Equal("The value is not in the list", mode.ErrorText);

            var name = Get(device, "Name");
            name.Value = "device";
            Assert.Equal("Maximum string length: 4", name.ErrorText);

            var linked = Get(device, "Linked");
            linked.Value = 1000L;
            Assert.IsType<EditedStatus>(linked.Status);
        }

        /// <summary>
        /// With no earlier value, UpdateValueFromDevice takes the device's value and reports
        /// Success, and attributes take theirs the same way. A direct edit on a never-loaded
        /// parameter still counts as a change.
        /// </summary>
        [Fact]
        public void AValueNeverLoadedTakesTheDeviceValueOrAnEdit()
        {
            var parameter = NewParameter("Offset", ElementType.Signed, null, null, null);
            var attribute = new Attribute("Unit", null, AccessRights.ReadWrite, ElementType.String);
            var edited = NewParameter("Gain", ElementType.Signed, null, null, null);

            Assert.Equal(ParameterUpdateResult.Success, parameter.UpdateValueFromDevice(5L));
            attribute.UpdateValueFromDevice("C");
            edited.Value = 7L;

            Assert.Equal(5L, parameter.Value);
            Assert.Equal("C", attribute.Value);
            Assert.True(edited.IsChanged);
            // The device's parameters carry no communication data: id lookups pass them over.
            Assert.Null(NewDevice().GetParameterCommunicationById("missing"));
        }

        [Fact]
        public void ValuesAreCopiedAndPastedAndABackedUpDeviceIsRestored()
        {
            // IsPasteAvailable accepts the copy on the matching Setpoint of another device and
            // refuses it on Mode.
            var source = NewDevice(rights: AccessRights.Write);
            var target = NewDevice(rights: AccessRights.Write);
            Get(source, "Setpoint").Value = 42f;

            var clipboard = new Clipboard();
            clipboard.Add(Get(source, "Setpoint"));
            // Changing the source to 43 after Add leaves the clipboard item at 42, so the
            // clipboard keeps the value from when it was added.
            Get(source, "Setpoint").Value = 43f;
            var copied = (Parameter)clipboard.GetClipboardItemByAdditionalId("sp");
            var pasteTo = Get(target, "Setpoint");
            Assert.True(pasteTo.IsPasteAvailable(copied));
            Assert.False(Get(target, "Mode").IsPasteAvailable(copied));
            pasteTo.Value = copied.GetValue();
            Assert.Equal(42f, pasteTo.Value);

            // The backup takes the target's values when the device is added, 42 for Setpoint.
            // After an edit to 7, the backed-up item found by the "sp" additional id gives 42
            // back. A device never added gives null.
            var backuper = new DeviceBackuper();
            backuper.AddDevice(target);
            pasteTo.Value = 7f;
            pasteTo.Value = backuper.GetBackupedDevice(target.Id).GetClipboardItemByAdditionalId("sp").GetValue();
            Assert.Equal(42f, pasteTo.Value);
            Assert.Null(backuper.GetBackupedDevice(source.Id));
        }

        [Fact]
        public void ArchiveIsExportedAsCsv()
        {
            // Invariant culture makes the DateTime text in the expected lines match; the old
            // culture is restored in finally.
            var culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            try
            {
                var first = new DateTime(2024, 1, 2, 3, 4, 5);
                // The later timestamp is inserted first, yet rows come out in time order. At the
                // later time only T1 has a value, and it is flagged bad.
                var archive = new Archive(new[] { "T1", "T2" }, new Dictionary<DateTime, ICollection<ArchiveValue>>
                {
                    [first.AddMinutes(1)] = new List<ArchiveValue> { new ArchiveValue("T1", "9.5", Archive.GeneralBad) },
                    [first] = new List<ArchiveValue> { new ArchiveValue("T1", "1.5", Archive.GeneralGood), new ArchiveValue("T2", "2", Archive.GeneralGood) }
                }, "dev");

                var bytes = archive.SerializeArchive();

                // The bytes begin with the UTF-8 byte order mark, which is skipped before
                // decoding.
                Assert.Equal(Encoding.UTF8.GetPreamble(), bytes.Take(3));
                var lines = Encoding.UTF8.GetString(bytes, 3, bytes.Length - 3).Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
                // Each column pair is Value then Quality, and every line ends in a comma. A bad
                // value is written empty with BAD, and T2, absent at that time, gives an empty
                // value and UNDEFINED.
                Assert.Equal(new[]
                {
                    "Date and time,T1.Value,T1.Quality,T2.Value,T2.Quality,",
                    $"{first},1.5,GOOD,2,GOOD,",
                    $"{first.AddMinutes(1)},,BAD,,UNDEFINED,"
                }, lines);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void DevicesMatchingFileIsParsed()
        {
            var path = Path.GetTempFileName();
            try
            {
                // Written in code page 1251 as "localized;name" lines, so the Cyrillic names only
                // compare equal if the parser reads that code page.
                File.WriteAllText(path, "ТРМ210;TRM210\r\nМВ110;MV110\r\n", Encoding.GetEncoding(1251));

                var names = DevicesMatchingParser.GetDevicesDeviceLocalizedNames(path);

                Assert.Equal(new[] { "ТРМ210", "МВ110" }, names.Select(n => n.LocalizedName));
                Assert.Equal(new[] { "TRM210", "MV110" }, names.Select(n => n.Name));
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void ProtectedDevicePasswordIsVerified()
        {
            var communication = new PasswordCommunication();
            // The key is the hash of "1234", and VerifyPassword checks against it. On success the
            // password is stored as the session password in the communication's password service.
            var device = NewDevice(communication, key: new CryptoService().GenerateHash("1234"));

            Assert.True(device.IsPasswordProtected);
            Assert.False(device.VerifyPassword("0000"));
            Assert.True(device.VerifyPassword("1234"));
            Assert.Equal("1234", communication.GetService<IPasswordService>().CurrentSessionPassword);
        }

        [Fact]
        public void NegativeFixPointsAndEqualEnumValuesAreConsistent()
        {
            var culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            try
            {
                // The value is the first argument times 10 to the second. The sign is kept when
                // the integer part is zero: -12 with -2 gives -0.12, and -5 with -3 gives -0.005.
                Assert.Equal("-12.34", new FixPoint(-1234, -2).ToString());
                Assert.Equal("-0.12", new FixPoint(-12, -2).ToString());
                Assert.Equal("-0.005", new FixPoint(-5, -3).ToString());
                Assert.Equal("0.005", new FixPoint(5, -3).ToString());
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }

            // Two EnumValues over separate copies of the list with the same item are equal and
            // hash alike. Validators compare equal by item values 0 and 1 even when the names
            // differ.
            var one = new EnumValue(Modes.ToList(), Modes[1]);
            var two = new EnumValue(Modes.ToList(), Modes[1]);
            Assert.Equal(one, two);
            Assert.Equal(one.GetHashCode(), two.GetHashCode());
            Assert.Equal(new EnumValidator(new Enum("a", 0), new Enum("b", 1)), new EnumValidator(new Enum("x", 0), new Enum("y", 1)));
        }

        /// <summary>
        /// A protocol plug-in's communication as the host hands it to a device: only the password service answers.
        /// </summary>
        private sealed class PasswordCommunication : IDeviceCommunication
        {
            private readonly PasswordService _passwordService = new PasswordService();
            public string ProtocolName => "Test";
            public string Address => "1";
            public string Version => "1";
            public string IdentityHash => "";
            public string AdditionalInfo => "";
            public Device CurrentDevice { get; set; }
            public Bitmap OnlineImage { get; set; }
            public Bitmap OfflineImage { get; set; }
            public ICommunicationSettings GetCommunicationSettings() => null;
            public Task<DeviceOnlineStatus> CheckIsOnline() => Task.FromResult(DeviceOnlineStatus.Online);
            public Task<DeviceOnlineStatus> CheckIsAutoDetected() => CheckIsOnline();
            public Task<ReadWriteResult> WriteParameters(IEnumerable<Parameter> parameters) => throw new NotSupportedException();
            public Task<ReadWriteResult> UpdateParameters(IEnumerable<Parameter> parameters) => throw new NotSupportedException();
            public Task<Dictionary<Parameter, object>> ReadParametersValues(IEnumerable<Parameter> parameters) => throw new NotSupportedException();
            public Task<ReadWriteResult> WriteAttributes(IEnumerable<Attribute> attributes, IEnumerable<Parameter> parameters) => throw new NotSupportedException();
            public Task<ReadWriteResult> UpdateAttributes(IEnumerable<Attribute> attributes, IEnumerable<Parameter> parameters) => throw new NotSupportedException();
            public Task<Dictionary<Attribute, object>> ReadAttributesValues(IEnumerable<Attribute> attributes, IEnumerable<Parameter> parameters) => throw new NotSupportedException();
            public Task<Device> RereadDevice(string password, CancellationToken cancellationToken) => throw new NotSupportedException();
            public Task<bool> Ping(CancellationToken cancellationToken) => Task.FromResult(true);
            /// <summary>
            /// Returns null, through as, for any T that PasswordService does not implement.
            /// </summary>
            public T GetService<T>() where T : class => _passwordService as T;
            /// <summary>
            /// Keyed by the service's Name, which is nameof(IPasswordService).
            /// </summary>
            public IDictionary<string, IDeviceService> GetServices() => new Dictionary<string, IDeviceService> { [_passwordService.Name] = _passwordService };

            private sealed class PasswordService : IPasswordService
            {
                public string Name => nameof(IPasswordService);
                public Task UpdatePassword(string newPassword, string oldPassword) => throw new NotSupportedException();
                public string CurrentSessionPassword { get; set; }
                /// <summary>
                /// The secured setter discards its value; only the plain CurrentSessionPassword is
                /// kept.
                /// </summary>
                public SecureString CurrentSessionPasswordSecured { set { } }
                public int MaxPasswordLength => 16;
            }
        }
    }
}
