/*
 * Implements the communication plugin for devices described by configuration files, talking Modbus
 * over a serial port. The constructor scans the configuration folder tree and fills the shared
 * view model's full and display configuration lists. FindDeviceAsync reads the selected
 * configuration file and builds a device with serial settings taken from the two view models. It
 * then checks the device is online, may switch to a better-matching configuration version and
 * rebuild, and reads parameters and attributes, collecting warnings as it goes. Other methods
 * build offline devices from a configuration, rebind an existing communication to the current
 * serial settings, or recover the port name from a communication's services.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Configurer.CommonObjects;
using Configurer.CommonObjects.CommunicationClasses;
using Configurer.CommonObjects.ConfigurationClasses;
using Configurer.CommonObjects.DeviceInfoClasses;
using Configurer.CommonObjects.ProjectClasses;
using DevExpress.Mvvm.POCO;
using DevExpress.Xpf.CodeView;
using FileConfigurationCommunication.Classes;
using FileConfigurationCommunication.Communications;
using FileConfigurationCommunication.Views;
using Adjustment.ModbusConfigurations.Communications;
using Adjustment.ModbusConfigurations.Converters;
using Jalmenex.Common.Tools.Logging;
using FenleLix.Localization.Properties;
using Jalmenex.CommonConfiguration;
using CommunicationsUiControls.ViewModels;
using CommonFileConfigurationCommunication;
using CommonFileConfigurationCommunication.Communications;
using CommonFileConfigurationCommunication.Factories;
using CommonFileConfigurationCommunication.Options;
using CommonFileConfigurationCommunication.Services;
using CommonFileConfigurationCommunication.ViewModels;
using CommonFileConfigurationCommunication.Views;

namespace FileConfigurationCommunication.Communications
{
    /// <summary>
    /// Exported through MEF under ICommunication, so any composition container importing
    /// ICommunication picks this class up.
    /// </summary>
    [Export(typeof(ICommunication))]
    public class MainCommunication : ICommunication
    {
        /// <summary>
        /// Shared state: holds the serial settings, the full and displayed configuration lists, and
        /// SelectedConfigurationToAdd. These are filled by FindDevices and read by the search,
        /// device-building and rebinding methods.
        /// </summary>
        private readonly CommonProtocolViewModel _commonViewModel;
        /// <summary>
        /// Supplies the device address used in serial settings, and the Error text that gates
        /// CanSearchDevice and CanReplaceCommunication.
        /// </summary>
        private readonly FindViewModel _findViewModel;
        /// <summary>
        /// Module-specific types; KnownTypes appends them after CommonFileKnownTypes.KnownTypes.
        /// </summary>
        private readonly List<Type> _knownTypes;

        public CommonProtocolViewModel CommonViewModel
        {
            get { return _commonViewModel; }
        }

        public FindViewModel FindViewModel
        {
            get { return _findViewModel; }
        }

        public ContentControl FindDeviceContentControl
        {
            // A new FindView is created on every read, but each one binds to the same
            // _findViewModel, so input is shared between them.
            get { return new FindView {DataContext = _findViewModel}; }
        }

        public bool Visible
        {
            get { return true; }
        }

        public Task<List<Device>> ScanNetworkAsync(CommunicationChannel channel, string password,
            IProgress<ScanNetworkAsyncProgress> progress, CancellationToken cancellationToken)
        {
            // Network scanning is not offered; IsNetworkScanAvailable reports false to match.
            throw new NotSupportedException();
        }
        /// <summary>
        /// Builds a device from the selected configuration and returns it. Returns null only when
        /// the first online check reports Offline. Returns the device with a null
        /// DeviceCommunication if the file could not be read. Otherwise returns the device with any
        /// warnings appended to additionalStatuses.
        /// </summary>
        public async Task<Device> FindDeviceAsync(CommunicationChannel channel, string password, CancellationToken cancellationToken)
        {
            // The analyzer's AreManyVersions and GetConfigurationVersion decide later whether the
            // device's reported version should switch the selected configuration.
            var analyzer = new DeviceVersionsProcessor(_commonViewModel.SelectedConfigurationToAdd.ConfigurationPath);
            analyzer.Process();

            // This list is handed to CreateDeviceFromConfiguration, and later warnings in this
            // method are appended to the same list object.
            List<AdditionalStatus> additionalStatuses = new List<AdditionalStatus>();
            var selectedDevice = await CreateDeviceFromConfiguration(channel, password, cancellationToken, additionalStatuses);
            // A null DeviceCommunication comes from the read-failure path in
            // CreateDeviceFromConfiguration, whose device already carries a Critical status. It is
            // returned unchanged so the caller sees that error.
            if (selectedDevice.DeviceCommunication == null)
            {
                return selectedDevice;
            }

            var deviceStatus = await selectedDevice.DeviceCommunication.CheckIsOnline();
            // Only Offline ends the search with null here. ImpulseOff continues with
            // IsDeviceOnline false and reaches the offline-warning branch at the end.
            if (deviceStatus == DeviceOnlineStatus.Offline)
            {
                return null;
            }
            selectedDevice.IsDeviceOnline = deviceStatus != DeviceOnlineStatus.Offline &&
                                            deviceStatus != DeviceOnlineStatus.ImpulseOff;

            if (selectedDevice.IsDeviceOnline)
            {
                // On OnlineTreeMismatch the device is marked as conflicting and only a warning is
                // added; no parameters or attributes are read in that case.
                selectedDevice.IsDeviceConflict = deviceStatus == DeviceOnlineStatus.OnlineTreeMismatch;
                if (selectedDevice.IsDeviceConflict)
                {
                    additionalStatuses.Add(
                        new AdditionalStatus(ErrorLevel.Waring,
                            Resources.FileConfiguration_ConflictDetectOnSearch));
                }
                else
                {
                    // The version probe runs only when the configuration folder holds several
                    // versions and at least one readable parameter with communication parameters
                    // carries a VersionInfoOption.
                    if (analyzer.AreManyVersions &&
                        selectedDevice.AllDeviceParameters.Any(par =>
                        {
                            if (par.AccessRights == AccessRights.Read || par.AccessRights == AccessRights.ReadWrite)
                                if (par.CommunicationParameters != null)
                                {
                                    return
                                        par.Options.Any(
                                            option => option is VersionInfoOption);
                                }
                            return false;
                        }))
                    {
                        // Reads only those version-carrying parameters, using the same filter as
                        // the check above.
                        var version = await selectedDevice.DeviceCommunication.UpdateParameters(
                            selectedDevice.AllDeviceParameters.Where(par =>
                            {
                                if (par.AccessRights == AccessRights.Read ||
                                    par.AccessRights == AccessRights.ReadWrite)
                                    if (par.CommunicationParameters != null)
                                    {
                                        return
                                            par.Options.Any(
                                                option => option is VersionInfoOption);
                                    }
                                return false;
                            }));
                        if (version.UpdatedParameters.Any())
                        {
                            // Looks up the Version of the first configuration whose Name equals
                            // the selected one exactly; this is null when none matches.
                            string buildNumber =
                                _commonViewModel.DeviceConfigs.FirstOrDefault(
                                    conf => conf.Name == _commonViewModel.SelectedConfigurationToAdd.Name)
                                    ?.Version;
                            // Only the first updated parameter's value, as a string, is combined
                            // with buildNumber to compute the version.
                            var finalVersion =
                                analyzer.GetConfigurationVersion(buildNumber,
                                    version.UpdatedParameters.FirstOrDefault().Value.ToString());
                            if (finalVersion != _commonViewModel.SelectedConfigurationToAdd.Version)
                            {
                                // Finds a configuration whose name contains the selected name and
                                // whose version contains finalVersion. If none is found, the
                                // current selection is kept, and the rebuild below then uses the
                                // same file again.
                                var selectedConfig =
                                    _commonViewModel.DeviceConfigs.FirstOrDefault(
                                        conf =>
                                            conf.Name.Contains(_commonViewModel.SelectedConfigurationToAdd.Name) &&
                                            conf.Version.Contains(finalVersion));
                                _commonViewModel.SelectedConfigurationToAdd = selectedConfig ?? _commonViewModel.SelectedConfigurationToAdd;

                                // Warnings gathered for the discarded first device are cleared so
                                // they do not carry over to the rebuilt one.
                                additionalStatuses.Clear();
                                selectedDevice = await CreateDeviceFromConfiguration(channel, password, cancellationToken, additionalStatuses);
                                if (selectedDevice.DeviceCommunication == null)
                                {
                                    return selectedDevice;
                                }

                                // Unlike the first check, Offline after a rebuild does not return
                                // null. It is handled like ImpulseOff: the device is returned
                                // early with an offline warning.
                                deviceStatus = await selectedDevice.DeviceCommunication.CheckIsOnline();
                                selectedDevice.IsDeviceOnline = deviceStatus != DeviceOnlineStatus.Offline &&
                                                                deviceStatus != DeviceOnlineStatus.ImpulseOff;

                                if (selectedDevice.IsDeviceOnline)
                                {
                                    selectedDevice.IsDeviceConflict = deviceStatus == DeviceOnlineStatus.OnlineTreeMismatch;
                                    if (selectedDevice.IsDeviceConflict)
                                    {
                                        additionalStatuses.Add(
                                            new AdditionalStatus(ErrorLevel.Waring,
                                                Resources.FileConfiguration_ConflictDetectOnSearch));
                                    }
                                }
                                else
                                {
                                    additionalStatuses.Add(
                                        new AdditionalStatus(ErrorLevel.Waring,
                                            Resources.FileConfiguration_DeviceOfflineWarning));
                                    return selectedDevice;
                                }
                            }
                        }
                    }
                    // Reads every parameter that is Read or ReadWrite and has communication
                    // parameters. This includes the version parameters already read above.
                    var result = await selectedDevice.DeviceCommunication.UpdateParameters(
                        selectedDevice.AllDeviceParameters.Where(par =>
                                                 (par.AccessRights == AccessRights.Read ||
                                                          par.AccessRights == AccessRights.ReadWrite) &&
                                par.CommunicationParameters != null));

                    // Collects the attributes of every parameter; a parameter whose Attributes is
                    // null adds nothing.
                    var atributes = new List<Configurer.CommonObjects.ConfigurationClasses.Attribute>();
                    foreach (var par in selectedDevice.AllDeviceParameters)
                    {
                        atributes.AddRange(par.Attributes ?? Enumerable.Empty<Configurer.CommonObjects.ConfigurationClasses.Attribute>());
                    }

                    // Keeps only attributes that have communication parameters and Read or
                    // ReadWrite rights, the same rule used for parameters.
                    var readWriteAttributes = atributes.FindAll(att => att.CommunicationParameters != null
                                                                               && (att.AccessRights == AccessRights.ReadWrite ||
                        att.AccessRights == AccessRights.Read));

                    // An empty default result stands in when no attribute qualifies, so the
                    // failure check below can read it either way.
                    var attributeResult = new ReadWriteResult(new List<Configurer.CommonObjects.ConfigurationClasses.Attribute>(), "");
                    if (readWriteAttributes.Any())
                    {
                        // Passes the parameters owning at least one attribute with communication
                        // parameters alongside the attributes to read.
                        var readWriteParRegisterAttributes = selectedDevice.AllDeviceParameters
                           .Where(parameter => parameter.Attributes != null)
                           .Where(parameter => parameter.Attributes
                           .Any(attribute => attribute.CommunicationParameters != null))
                           .ToList();

                        attributeResult = await selectedDevice.DeviceCommunication.UpdateAttributes(readWriteAttributes, readWriteParRegisterAttributes);
                    }

                    // A null failure list counts as no failures. Any failed parameter,
                    // out-of-range parameter or failed attribute yields a single partial-read
                    // warning, not one per item.
                    if ((result.FailedParameters != null && result.FailedParameters.Any()) ||
                        (result.FailedOutOfRangeParameters != null && result.FailedOutOfRangeParameters.Any()) ||
                        (attributeResult.FailedAttributes != null &&
                         attributeResult.FailedAttributes.Any()))
                    {
                        additionalStatuses.Add(
                            new AdditionalStatus(ErrorLevel.Waring,
                                Resources.FileConfiguration_PartialReadFailOnSearch));
                    }
                }
            }
            else
            {
                // Reached when the first check reported ImpulseOff, since Offline has already
                // returned null.
                JalmenexLogging.LogDebugMessage(typeof(MainCommunication), nameof(FindDeviceAsync), String.Empty,
                    "Device is offline", "");
                additionalStatuses.Add(new AdditionalStatus(ErrorLevel.Waring,
                    Resources.FileConfiguration_DeviceOfflineWarning));
            }
            return selectedDevice;
        }

        /// <summary>
        /// Reads the selected configuration file on the thread pool and builds a device with serial
        /// settings. The channel must be a SerialPortChannel, or the cast below throws. A read
        /// failure does not throw: it is logged and turned into a device with null communication
        /// and its own Critical status list. additionalStatuses is left untouched in that case.
        /// </summary>
        private async Task<Device> CreateDeviceFromConfiguration(CommunicationChannel channel, string password, CancellationToken cancellationToken, List<AdditionalStatus> additionalStatuses)
        {
            Jalmenex.CommonConfiguration.DeviceConfiguration deviceConfig;
            try
            {
                // The token is only passed to Task.Run, so cancelling before the task starts
                // surfaces as TaskCanceledException on await, which the catch below turns into the
                // Critical device. The file read itself does not observe the token.
                deviceConfig = await
                    Task.Run(
                        () =>
                            ConfigurationReader.ReadConfiguration(_commonViewModel.SelectedConfigurationToAdd
                                .ConfigurationPath), cancellationToken);
            }
            catch (Exception exception)
            {
                // Logged under FindDeviceAsync's name, its only caller, with the selected
                // configuration's name as context.
                JalmenexLogging.LogErrorException(typeof (MainCommunication), nameof(FindDeviceAsync),
                    _commonViewModel?.SelectedConfigurationToAdd?.Name, exception.Message, exception, "");
                return new Device(null, null, _commonViewModel?.SelectedConfigurationToAdd?.Name, new List<AdditionalStatus>()
                    {
                        new AdditionalStatus(ErrorLevel.Critical, Resources.UnknownError)
                    }, null);
            }

            // Speed, parity, data bits and stop bits come from the view model's current
            // selections. Their SelectedValue.Value entries are cast to int, Parity and StopBits,
            // so they must hold values of those kinds.
            var settings = new SerialPortDeviceCommunicationSettings(_findViewModel.DeviceAddress, (int) _commonViewModel.SpeedSettings.SelectedValue.Value,
                (Parity) _commonViewModel.ParitySettings.SelectedValue.Value, (int) _commonViewModel.DataBitsSettings.SelectedValue.Value,
                (StopBits) _commonViewModel.StopBitSettings.SelectedValue.Value, ((SerialPortChannel) channel).PortName);

            // The status list goes to the factory, which can add its own entries while building
            // the device.
            var selectedDevice = DeviceFactory.CreateDevice(deviceConfig, settings, additionalStatuses);
            // The online and offline images are chosen by the protocol name and the selected
            // configuration's category.
            selectedDevice.DeviceCommunication.OnlineImage = DeviceImageFactory.GetDeviceOnImage(
                selectedDevice.DeviceCommunication.ProtocolName, _commonViewModel.SelectedConfigurationToAdd.Category);
            selectedDevice.DeviceCommunication.OfflineImage = DeviceImageFactory.GetDeviceOffImage(
                selectedDevice.DeviceCommunication.ProtocolName, _commonViewModel.SelectedConfigurationToAdd.Category);
            return selectedDevice;
        }

        public bool CanSearchDevice
        {
            get
            {
                // Searching needs both a valid find form and a selected configuration; replacing
                // below needs only the former.
                return string.IsNullOrWhiteSpace(_findViewModel.Error) &&
                       _commonViewModel.SelectedConfigurationToAdd != null;
            }
        }

        public bool CanReplaceCommunication
        {
            get { return string.IsNullOrWhiteSpace(_findViewModel.Error); }
        }

        public IEnumerable<CommunicationChannel> Channels
        {
            // Lists the serial ports afresh on each read; GetChannel relies on this to match
            // against the ports present now.
            get { return SerialPortChannel.GetSerialPortChannels(byte.MaxValue); }
        }

        public string Title
        {
            // Title and ProtocolName return the same resource. Title is also passed to
            // DeviceFactory.CreateDevice and to each DeviceConfigurationViewModel.
            get { return Resources.FileConfiguration_ProtocolName; }
        }

        public string ProtocolName
        {
            get { return Resources.FileConfiguration_ProtocolName; }
        }

        public ContentControl ScanContentControl
        {
            // No scan or port views exist for this plugin, so both content controls are null.
            get { return null; }
        }

        public ContentControl PortContentControl
        {
            get { return null; }
        }

        /// <summary>
        /// Both views are assigned once in the constructor.
        /// </summary>
        public ContentControl CommonProtocolView { get; }

        public ContentControl ReplaceCommunicationView { get; }

        public bool IsNetworkScanAvailable
        {
            get { return false; }
        }

        public bool IsNetworkFindAvailable
        {
            get { return true; }
        }

        public List<Type> KnownTypes
        {
            // Builds a new list on each read, with common types first and this module's types
            // after, so callers may change it without affecting this object.
            get
            {
                List<Type> types = new List<Type>();
                types.AddRange(CommonFileKnownTypes.KnownTypes);
                types.AddRange(_knownTypes);
                return types;
            }
        }

        /// <summary>
        /// A snapshot of each view model's Configuration, rebuilt only by the constructor and
        /// RefreshConfigurations. Later changes to DeviceConfigs are not reflected until one of
        /// them runs.
        /// </summary>
        public IReadOnlyList<Configurer.CommonObjects.Interfaces.IDeviceConfiguration> DeviceConfigurations { get; private set; }

        /// <summary>
        /// Builds a device without serial settings, passing Title instead, for a
        /// FileDeviceConfiguration only; any other configuration type gets an ArgumentException.
        /// Unlike CreateDeviceFromConfiguration, a read failure is logged and rethrown rather than
        /// turned into a device.
        /// </summary>
        public async Task<Device> ReadConfiguration(Configurer.CommonObjects.Interfaces.IDeviceConfiguration configuration)
        {
            if (configuration is Configurer.CommonObjects.ConfigurationClasses.FileDeviceConfiguration fileConfig)
            {
                Jalmenex.CommonConfiguration.DeviceConfiguration deviceConfig;
                try
                {
                    deviceConfig = await
                        Task.Run(
                            () =>
                                ConfigurationReader.ReadConfiguration(fileConfig.FilePath));
                }
                catch (Exception exception)
                {
                    // The log context is the selected configuration's name, which need not be the
                    // file being read here.
                    JalmenexLogging.LogErrorException(typeof(MainCommunication), nameof(FindDeviceAsync),
                        _commonViewModel?.SelectedConfigurationToAdd?.Name, exception.Message, exception, "");
                    throw;
                }

                var selectedDevice = DeviceFactory.CreateDevice(deviceConfig, Title);
                selectedDevice.DeviceCommunication.OnlineImage = DeviceImageFactory.GetDeviceOnImage(
                    selectedDevice.DeviceCommunication.ProtocolName, configuration.Category);
                selectedDevice.DeviceCommunication.OfflineImage = DeviceImageFactory.GetDeviceOffImage(
                    selectedDevice.DeviceCommunication.ProtocolName, configuration.Category);
                return selectedDevice;
            }

            throw new ArgumentException($"{configuration.GetType()} != {typeof(Configurer.CommonObjects.ConfigurationClasses.FileDeviceConfiguration)}");
        }

        /// <summary>
        /// Rebinds a communication to the serial settings now on screen. The channel must be a
        /// non-null SerialPortChannel for PortName to be read. An offline communication gets the
        /// settings pushed into each communication-required service loader and is replaced by a new
        /// serial communication. A serial one is rebuilt from itself plus the settings; any other
        /// type gets an ArgumentException.
        /// </summary>
        public IDeviceCommunication UpdateCommunication
            (IDeviceCommunication communication, CommunicationChannel channel = null, string channelName = "")
        {
            var settings = new SerialPortDeviceCommunicationSettings(_findViewModel.DeviceAddress, (int)_commonViewModel.SpeedSettings.SelectedValue.Value,
                (Parity)_commonViewModel.ParitySettings.SelectedValue.Value, (int)_commonViewModel.DataBitsSettings.SelectedValue.Value,
                (StopBits)_commonViewModel.StopBitSettings.SelectedValue.Value, ((SerialPortChannel)channel).PortName);

            if (communication is DeviceOfflineCommunication device)
            {
                foreach (var service in device.PossibleDeviceServices.Values.OfType<ICommunicationRequiredService>())
                {
                    service.Loader.CommunicationSettings = settings;
                }

                // byte.Parse requires the address text to be a whole number from 0 to 255. For
                // example, "8" gives 8, while "300" throws OverflowException and "x" throws
                // FormatException.
                return new DeviceModbusSerialCommunication(byte.Parse(settings.Address), device.Version, device.AdditionalInfo,
                    settings.BaudRate, settings.Parity, settings.DataBits, settings.StopBits, settings.SerialPort, device.PossibleDeviceServices);
            }
            if (communication is DeviceModbusSerialCommunication communicationSerial)
            {
                return new DeviceModbusSerialCommunication(communicationSerial, settings);
            }
            throw new ArgumentException($"Communication type {communication.GetType()} not supported");
        }

        public CommunicationChannel GetChannel(IDeviceCommunication communication)
        {
            // Only the first service implementing ICommunicationRequiredService is consulted; with
            // none, there is no channel.
            var serviceCommunication = communication.GetServices().Values.OfType<ICommunicationRequiredService>().FirstOrDefault();
            if (serviceCommunication == null)
            {
                return null;
            }
            // A non-serial settings object gives an empty port name, which matches no channel. The
            // name is compared exactly against the ports listed now, so a port that has
            // disappeared also yields null.
            var port = (serviceCommunication.Loader.CommunicationSettings as SerialPortDeviceCommunicationSettings)?.SerialPort ??
                       string.Empty;
            return Channels.OfType<SerialPortChannel>().FirstOrDefault(c => c.PortName.Equals(port));
        }

        public string GetChannelName(IDeviceCommunication communication)
        {
            var serviceCommunication = communication.GetServices().Values.OfType<ICommunicationRequiredService>().FirstOrDefault();
            if (serviceCommunication == null)
            {
                return String.Empty;
            }
            // Unlike GetChannel, this returns the stored port name even when that port is not
            // currently present.
            return (serviceCommunication.Loader.CommunicationSettings as SerialPortDeviceCommunicationSettings)?.SerialPort ?? String.Empty;
        }

        /// <summary>
        /// Both lists are cleared first because FindDevices and GetDisplayedDeviceConfigs only
        /// append. Without the clear, every refresh would duplicate the entries.
        /// </summary>
        public void RefreshConfigurations(IEnumerable<ICommunication> communications)
        {
            _commonViewModel.DeviceConfigs.Clear();
            _commonViewModel.DisplayedDeviceConfigs.Clear();
            FindDevices(_commonViewModel.DeviceConfigs);
            DeviceConfigurations = _commonViewModel.DeviceConfigs.Select(config => config.Configuration).ToList();
        }

        public MainCommunication()
        {
            // Module-specific communication and converter types, reported through KnownTypes after
            // the common ones.
            _knownTypes = new List<Type>
            {
                typeof (ModbusCoilsCommunication),
                typeof (ModbusDiscreteInputsCommunication),
                typeof (ModbusHoldingRegistryCommunication),
                typeof (ModbusInputRegistersCommunication),
                typeof (ModbusParameterCommunication),
                typeof (ModbusAttributeCommunication),
                typeof (ModbusAttributeHoldingRegisterCommunication),
                typeof (BaseSimpleTypeConverter),
                typeof (DateConveter),
                typeof (DateTimeConveter),
                typeof (EnumConverter),
                typeof (FixPointConverter),
                typeof (FloatModbusConveter),
                typeof (IpAddressConverter),
                typeof (SignedModbusConverter),
                typeof (StreamConveter),
                typeof (StringConverter),
                typeof (TimeConverter),
                typeof (TimeZoneConverter),
                typeof (UnsignedModbusConverter),
                typeof (BaseAttributeConverter),
                typeof (BooleanAttributeConverter)
            };

            // DevExpress ViewModelSource.Create builds the POCO view model's runtime proxy, so
            // property notifications work without hand-written code.
            _commonViewModel = ViewModelSource.Create<CommonProtocolViewModel>();
            // Collapses the device-version area of the common view for this plugin.
            _commonViewModel.AreDeviceVersionsVisible = Visibility.Collapsed;
            _findViewModel = ViewModelSource.Create(() => new FindViewModel(8, true));
            // The folder scan runs during construction, before the views exist. When the folder
            // exists it marshals through Application.Current.Dispatcher, so a WPF Application must
            // already be running.
            FindDevices(_commonViewModel.DeviceConfigs);
            DeviceConfigurations = _commonViewModel.DeviceConfigs.Select(config => config.Configuration).ToList();
            CommonProtocolView = new CommonProtocolControl { DataContext = _commonViewModel };
            // The replace view binds directly to this object, for example to
            // CanReplaceCommunication.
            ReplaceCommunicationView = new ReplaceView { DataContext = this };
        }

        /// <summary>
        /// Walks root, then type folders, then family folders, then model folders, and takes files
        /// in the model folders only. Files lying directly in a type or family folder are never
        /// read. Each matching file adds one view model to devices. The display list is computed
        /// after the walk, and only when the root folder exists.
        /// </summary>
        private void FindDevices(IList<DeviceConfigurationViewModel> devices)
        {
            var devicesFolder = Jalmenex.Configuration.Default.ModbusDevicesConfigurationPath;
            if (Directory.Exists(devicesFolder))
            {
                foreach (var typeFolder in Directory.GetDirectories(devicesFolder))
                {
                    string typeName;
                    try
                    {
                        // The group label is looked up under "GroupName" plus the type folder
                        // name; for a folder "Sensors" the key is "GroupNameSensors". A missing
                        // resource (null) or a lookup exception falls back to the folder name
                        // itself.
                        typeName = Resources.ResourceManager.GetString(Path.GetFileName("GroupName" + Path.GetFileName(typeFolder))) ?? Path.GetFileName(typeFolder);
                    }
                    catch (Exception)
                    {
                        typeName = Path.GetFileName(typeFolder);
                    }
                    foreach (var familyFolder in Directory.GetDirectories(typeFolder))
                    {
                        // A family folder with no subfolders is skipped, since files are only
                        // taken one level deeper.
                        if (Directory.EnumerateDirectories(familyFolder).Any())
                        {
                            foreach (var modelFolder in Directory.EnumerateDirectories(familyFolder))
                            {
                                foreach (var file in Directory.GetFiles(modelFolder))
                                {
                                    // Any file name ending with this suffix is taken, with or
                                    // without a dot before it.
                                    if (file.EndsWith("owencfg"))
                                    {
                                        try
                                        {
                                            string hardUse, releaseDate, hardwareVersion;
                                            // Only metadata is read here, not the full
                                            // configuration. A bad file is logged and skipped so
                                            // the rest of the scan continues.
                                            ConfigurationReader.ReadMetaData(file, out hardUse, out releaseDate, out hardwareVersion);
                                            // The family name is the last segment after splitting
                                            // on backslashes, so it assumes Windows path
                                            // separators.
                                            var familyName = familyFolder.Split('\\').Last();
                                            var device = new Configurer.CommonObjects.ConfigurationClasses.FileDeviceConfiguration(familyName, hardUse, typeName, releaseDate,
                                                hardwareVersion, file);
                                            // Adds on the UI thread, since the list is bound to
                                            // the view. Invoke blocks the scan until each add
                                            // completes.
                                            Application.Current.Dispatcher.Invoke(() => devices.Add(new DeviceConfigurationViewModel(device, Title, file)));
                                        }
                                        catch (Exception ex)
                                        {
                                            JalmenexLogging.LogErrorException(typeof(MainCommunication), nameof(FindDevices), file, ex, "");
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                GetDisplayedDeviceConfigs();
            }
        }

        /// <summary>
        /// Groups configurations by display key and appends one per group to
        /// DisplayedDeviceConfigs. A name containing ')' is keyed by its first space-separated
        /// word, and any other name by itself. For example, "AB-1 (2)" and "AB-1" share the key
        /// "AB-1", so "AB-1" is shown. An error is logged, and then nothing is appended.
        /// </summary>
        private void GetDisplayedDeviceConfigs()
        {
            try
            {
                var groups = _commonViewModel.DeviceConfigs.GroupBy(config =>
                    config.Name.Contains(')') ? config.Name.Split(' ').FirstOrDefault() : config.Name);

                // For each group, the last description in scan order whose name equals the key is
                // displayed. If a group has none, the last description of that group is displayed.
                var res = groups.Select(group => _commonViewModel.DeviceConfigs.LastOrDefault(config => config.Name == group.Key) ?? group.Last()).ToList();
                // AddRange appends to the current display list on the UI thread; callers clear the
                // list beforehand when rescanning.
                Application.Current.Dispatcher.Invoke(() => _commonViewModel.DisplayedDeviceConfigs.AddRange(res));
            }
            catch (Exception ex)
            {
                JalmenexLogging.LogErrorException(typeof(MainCommunication), nameof(GetDisplayedDeviceConfigs), string.Empty, ex, "");
            }
        }
    }
}
