/*
 * Builds devices from firmware files on disk rather than from a live network, and offers them to
 * the host as an ICommunication. The constructor creates the file-picker view model and then walks
 * the auto-detection configuration folder, turning each "owencfg" metadata file into a
 * FileDeviceConfiguration exposed through DeviceConfigurations. FindDeviceAsync reads the file the
 * user picked in FindDeviceView, and ReadConfiguration reads the file named by an offline
 * configuration's Bundle. Both paths run the file bytes through CryptoHelper.Encrypt,
 * DeviceSerializer, the tree option analyst and DeviceConstructor to produce a Device.
 * UpdateCommunication rebuilds MxHddDeviceCommunication objects from any MxDeviceCommunication.
 */
namespace MxCommunicationHdd
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.Drawing;
    using System.IO;
    using System.Linq;
    using System.Security.Cryptography;
    using System.Text.RegularExpressions;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows.Controls;

    using CommonMxCommunication;
    using CommonMxCommunication.Communications;
    using CommonMxCommunication.DeviceStructs;
    using CommonMxCommunication.Factories;
    using CommonMxCommunication.Helpers;
    using CommonMxCommunication.InfrastructureLayer.Details.Services;
    using CommonMxCommunication.Validators;

    using Configurer.CommonObjects.CommunicationClasses;
    using Configurer.CommonObjects.ConfigurationClasses;
    using Configurer.CommonObjects.DeviceInfoClasses;
    using Configurer.CommonObjects.Exceptions;
    using Configurer.CommonObjects.Interfaces;
    using Configurer.CommonObjects.ProjectClasses;

    using global::MxCommunicationHdd.ViewModels;
    using global::MxCommunicationHdd.Views;

    using Jalmenex.Common.Tools.Logging;
    using FenleLix.Localization.Properties;

    using Adjustment.CommunicationManager;

    using Modbus.Device;

    /// <summary>
    /// MEF discovers this class under the ICommunication contract and creates it through the public
    /// parameterless constructor, which means the directory scan in that constructor runs at
    /// composition time.
    /// </summary>
    [Export(typeof(ICommunication))]
    public class MainCommunication : ICommunication
    {
        /// <summary>
        /// This one instance is shared by every view that FindDeviceContentControl creates and by
        /// the members that read ProgramPath, so the path chosen in the view is the path a later
        /// search uses.
        /// </summary>
        private readonly FindDeviceViewModel _findDeviceViewModel;
        public bool Visible
        {
            get { return false; }
        }

        /// <summary>
        /// These are this module's own serializable types; KnownTypes appends
        /// DeviceModbusConnection's types to them on each call.
        /// </summary>
        private readonly List<Type> _knownTypes = new List<Type> { typeof(MxHddDeviceCommunication), typeof(ParameterCommunication), typeof(StringValidator) };

        /// <summary>
        /// A single service instance is reused by every ReadConfiguration call to update the
        /// algorithm parameters of the communication being built.
        /// </summary>
        private readonly UpdateAlgorithmParametersService _updateAlgorithmParametersService =
            new UpdateAlgorithmParametersService();

        /// <summary>
        /// Конструктор.
        /// </summary>
        public MainCommunication()
        {
            _findDeviceViewModel = new FindDeviceViewModel();
            // The list is built once here and wrapped read-only; DeviceConfigurations has a
            // private setter and is assigned nowhere else in this class, so files added later are
            // not picked up.
            DeviceConfigurations = FindDevices().AsReadOnly();

        }
        /// <summary>
        /// Выполняет асинхронный поиск устройств в текущей сети, подключенной к ПК.
        /// </summary>
        /// <param name="channel">Канал коммуникации, для которого выполняется операция</param>
        /// <param name="password">Пароль, используемый при поиске устройства.</param>
        /// <param name="progress">Интерфейс, для получения информации о ходе выполнения асинхронной операции</param>
        /// <param name="cancellationToken">Токен отмены операции</param>
        public Task<List<Device>> ScanNetworkAsync(CommunicationChannel channel, string password, IProgress<ScanNetworkAsyncProgress> progress,
            CancellationToken cancellationToken)
        {
            // Scanning is not offered: the method returns a completed task with an empty list,
            // which matches IsNetworkScanAvailable returning false.
            return Task.FromResult(new List<Device>());
        }

        /// <summary>
        /// Осуществляет асинхронный поиск устройства в сети.
        /// </summary>
        /// <param name="channel">Канал коммуникации, для которого выполняется операция</param>
        /// <param name="password">Пароль, используемый при поиске устройства.</param>
        /// <param name="cancellationToken">Токен отмены операции</param>
        public  Task<Device> FindDeviceAsync(CommunicationChannel channel, string password, CancellationToken cancellationToken)
        {
            // The work runs synchronously and its result is wrapped in a completed task; the
            // channel, password and token are ignored. If no file has been picked, reading a null
            // path throws inside ReadConfigurationFromDevice and the placeholder device is
            // returned.
            return Task.FromResult(ReadConfigurationFromDevice(_findDeviceViewModel.ProgramPath));
        }

        /// <summary>
        /// Можно ли сканировать сеть
        /// </summary>
        public bool CanSearchDevice
        {
            get
            {
               // This is false until a path naming an existing file is chosen; File.Exists returns
               // false for a null or empty path.
               return  File.Exists(_findDeviceViewModel.ProgramPath);
            }
        }

        /// <summary>
        /// Можно ли заменить коммуникационный протокол
        /// </summary>
        public bool CanReplaceCommunication
        {
            get
            {
                return  File.Exists(_findDeviceViewModel.ProgramPath);
            }
        } 
        /// <summary>
        /// Выполняет чтение конфигурации устройства с файла прошивки.
        /// </summary>
        /// <param name="path">Путь к файлу прошивки.</param>
        private static Device ReadConfigurationFromDevice(string path)
        {
            var additionalStatusCollection = new List<AdditionalStatus>();
            // The placeholder is built before the try with its own one-entry "Failed!" status
            // list, and it is the result whenever any later step throws. The list on the line
            // above is the one filled on the success path.
            var device = new Device(null, new MxHddDeviceCommunication(path), programName: "FailedHdd",
                additionalStatusCollection: new[] { new AdditionalStatus(ErrorLevel.Free, "Failed!") });
            try
            {
                var communication = new MxHddDeviceCommunication(path);
                // The raw file bytes go through CryptoHelper.Encrypt with no padding before the
                // serializer sees them. The same literal key is passed again to ReadConfiguration
                // below.
                var serializer = new DeviceSerializer(CryptoHelper.Encrypt(File.ReadAllBytes(path), "1234",
                    PaddingMode.None), string.Empty, "4", additionalStatusCollection);

                var mxDevice = serializer.ReadConfiguration("1234");
                var treeOptionAnalist = AnalystsFactory.GetTreeOptionAnalist("4");
                // Every node of the flattened tree gets its options set, and the analyst's
                // findings go into the shared status list that the returned Device carries.
                foreach (Node node in mxDevice.AllNodesFlatten)
                {
                    treeOptionAnalist.SetNodeOptions(node, additionalStatusCollection);
                }

                // Only RootParameterCatalogue is kept from this constructed device. The returned
                // Device is paired with the communication created at the start of the try.
                var prdevice= new DeviceConstructor().ConstructDevice(mxDevice, new MxHddDeviceCommunication(path), additionalStatusCollection);
                var jalmenexDevice = new Device(prdevice.RootParameterCatalogue, communication, Resources.ConfigurationProtocol_HDD_Title,
                       additionalStatusCollection);

                return jalmenexDevice;

            }
            catch (Exception)
            {
                // Any failure is swallowed without logging and turned into the placeholder device.
                // ReadConfiguration, by contrast, logs and rethrows.
                return device;
            }
        }

        /// <summary>
        /// Список допустимых каналов коммуникации
        /// </summary>
        public IEnumerable<CommunicationChannel> Channels
        {
            get
            {
                // A new list with a single channel is built on each read.
                return new List<CommunicationChannel>{new CommunicationChannel("HDD", "HDD", 255)};
            }
        }

        /// <summary>
        /// Название коммуникации/группы устройств, создавших её умолчанию.
        /// </summary>
        public string Title
        {
            get { return Resources.ConfigurationProtocol_HDD_Title; }
        }

        /// <summary>
        /// Имя протокола
        /// </summary>
        public string ProtocolName
        {
            // ProtocolName and Title return the same resource string.
            get { return Resources.ConfigurationProtocol_HDD_Title; }
        }

        /// <summary>
        /// UserControl с настройками процесса сканирования сети
        /// </summary>
        /// <remarks>
        /// Должен реализовать интерфейс INetworkScanOptions.
        /// </remarks>
        public ContentControl ScanContentControl
        {
            get { return null; }
        }
        /// <summary>
        /// UserControl с настройками порта коммуникации
        /// </summary>
        /// <remarks>
        /// Должен реализовать интерфейс IPortOptions.
        /// </remarks>
        public ContentControl PortContentControl
        {
            get { return null; }
        }
        /// <summary>
        /// UserControl с настройками процесса поиска устройств
        /// </summary>
        /// <remarks>
        /// Должен реализовать интерфейс IFindDeviceViewModel.
        /// </remarks>
        public ContentControl FindDeviceContentControl
        {
            // A new view is created on each read, but every view binds to the same view model, so
            // the chosen path survives when the view is re-created.
            get { return  new FindDeviceView(){ DataContext =_findDeviceViewModel}; }
        }

        /// <summary>
        /// UserControl с общими настройками коммуникации
        /// </summary>
        /// <remarks>
        /// Должен реализовать интерфейс ICommonCommunicationView.
        /// </remarks>
        public ContentControl CommonProtocolView
        {
            get { return null; }
        }

        public ContentControl ReplaceCommunicationView { get { return null; } }

        /// <summary>
        /// Существует ли возможность сканировать сеть
        /// </summary>
        /// <remarks>
        /// При возвращении true обязательно должен быть корректный список сканируемых каналов в Channels
        /// </remarks>
        public bool IsNetworkScanAvailable
        {
            get {
                return false;
            }
        }
        /// <summary>
        /// Существует ли возможность выполнить поиск устройства по текущей коммуникации
        /// </summary>
        public bool IsNetworkFindAvailable { get { return true; } }

        /// <summary>
        /// Сериализуемые типы
        /// </summary>
        public List<Type> KnownTypes
        {
            get
            {
                // A new list is built on each call, with this module's three types first.
                // Duplicates are not removed.
                return _knownTypes.Concat(DeviceModbusConnection.KnownTypes).ToList();
            }
        }

        /// <summary>
        /// Результат сканирования сети для оффлайн устройств.
        /// </summary>
        public IReadOnlyList<IDeviceConfiguration> DeviceConfigurations { get; private set; }

        /// <summary>
        /// Считывает конфигурацию устройства
        /// </summary>
        /// <param name="configuration">Оффлайн конфигурация устройства</param>
        /// <returns>Устройство в JalmenexDevice</returns>
        public Task<Device> ReadConfiguration(IDeviceConfiguration configuration)
        {
            var additionalStatusCollection = new List<AdditionalStatus>();
            try
            {
                // If Bundle is not a string, `as` yields null, File.ReadAllBytes then throws, and
                // the catch below logs and rethrows the exception.
                var path = configuration.Bundle as string;

                // This communication has an empty address but the configuration's version. It
                // supplies the services and images for the offline communication and becomes the
                // communication of the returned Device.
                var communication = new MxHddDeviceCommunication(string.Empty, configuration.Version);
                var serializer = new DeviceSerializer(CryptoHelper.Encrypt(File.ReadAllBytes(path), "1234",
                    PaddingMode.None), string.Empty, "4", additionalStatusCollection);

                var mxDevice = serializer.ReadConfiguration("1234");
                var treeOptionAnalist = AnalystsFactory.GetTreeOptionAnalist("4");
                // Here DeviceConstructor receives a DeviceOfflineCommunication, and the
                // programName passed to it is the same literal given to the serializer and to the
                // analyst factory.
                var device = new DeviceConstructor().ConstructDevice(mxDevice, new DeviceOfflineCommunication(communication.GetServices(),
                        communication.OnlineImage, communication.OfflineImage, offlineCommunicationName: Title, programName: "4"),
                    additionalStatusCollection);
                // In this method node options are applied after ConstructDevice, whereas
                // ReadConfigurationFromDevice applies them before it.
                foreach (Node node in mxDevice.AllNodesFlatten)
                {
                    treeOptionAnalist.SetNodeOptions(node, additionalStatusCollection);
                }
                // The algorithm parameters on the communication are updated from the constructed
                // device's parameters before that communication is attached to the returned
                // Device.
                _updateAlgorithmParametersService.Update(communication, device.AllDeviceParameters);
                return Task.FromResult(new Device(device.RootParameterCatalogue, communication, configuration.Name, additionalStatusCollection));
            }
            catch (Exception e)
            {
                // The method is not async, so after logging, the exception is rethrown straight to
                // the caller with its stack trace kept, rather than being returned as a faulted
                // task.
                JalmenexLogging.LogErrorException(typeof(MainCommunication), "ReadConfiguration", configuration.Name, e.Message, e);
                throw;
            }
        }

        /// <summary>
        /// Обновляет данные о связи устройств оффлайн, получаемые до начала операции
        /// </summary>
        /// <param name="communication">Обновляемый объект DeviceCommunication.</param>
        /// <param name="channel">Канал коммуникации.</param>
        /// <param name="onlineImage">Иконка модели для онлайн устройства. Может быть null.</param>
        /// <param name="offlineImage">Иконка модели для оффлайн устройства. Может быть null.</param>
        /// <returns>Обновленный DeviceCommunication</returns>
        public IDeviceCommunication UpdateCommunication(IDeviceCommunication communication, CommunicationChannel channel, Bitmap onlineImage = null, Bitmap offlineImage = null,
            string channelName = "")
        {
            var baseMx = communication as MxDeviceCommunication;

            if (baseMx != null)
            {
                // Only the address, the version and the three algorithm fields are carried over;
                // the channel, images and channelName are ignored. If any one of the three fields
                // is non-empty, all three are passed to AlgorithmParameters as they are. For
                // example, a name of "A" with an empty group and number still produces
                // AlgorithmParameters.
                return !string.IsNullOrEmpty(baseMx.AlgorithmName)
                    || !string.IsNullOrEmpty(baseMx.AlgorithmGroup)
                    || !string.IsNullOrEmpty(baseMx.AlgorithmNumber)
                        ? new MxHddDeviceCommunication(baseMx.Address, baseMx.Version,
                            new AlgorithmParameters(baseMx.AlgorithmName, baseMx.AlgorithmGroup, baseMx.AlgorithmNumber))
                        : new MxHddDeviceCommunication(baseMx.Address, baseMx.Version);
            }
            // Other communication types are rejected. A null communication fails here with
            // NullReferenceException when GetType is called, rather than with ArgumentException.
            throw new ArgumentException(string.Format("Communication type {0} not supported", communication.GetType()));
        }

        public CommunicationChannel GetChannel(IDeviceCommunication communication)
        {
            // Channel lookup is not supported for this communication.
            throw new NotSupportedException();
        }

        public string GetChannelName(IDeviceCommunication communication)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Автоматически выполняет поиск конфигураций устройств.
        /// </summary>
        private List<IDeviceConfiguration> FindDevices()
        {
            List<IDeviceConfiguration> deviceConfigurationsMap = new List<IDeviceConfiguration>();
            var fileDeviceConfigRootDir = Jalmenex.Configuration.Default.AutoDetectionDevicesConfigurationPath;
            // A missing root folder yields an empty list instead of an error.
            if (!Directory.Exists(fileDeviceConfigRootDir))
            {
                return deviceConfigurationsMap;
            }
            
            // The expected layout is root/group/model/version/files, so only the metadata files
            // found at the fourth level are read.
            foreach (var deviceGroupPath in Directory.GetDirectories(fileDeviceConfigRootDir))
            {
                string deviceGroupName;
                try
                {
                    // The display name is looked up as the resource key "GroupName" followed by
                    // the folder name; for a folder "Sensors", the key is "GroupNameSensors". A
                    // missing key, or an exception thrown by the lookup, falls back to the bare
                    // folder name.
                    deviceGroupName = Resources.ResourceManager.GetString(Path.GetFileName("GroupName" + Path.GetFileName(deviceGroupPath))) ?? Path.GetFileName(deviceGroupPath);
                }
                catch (Exception)
                {
                    deviceGroupName = Path.GetFileName(deviceGroupPath);
                }
                foreach (var deviceModelPath in Directory.GetDirectories(deviceGroupPath))
                {
                    if (Directory.EnumerateDirectories(deviceModelPath).Any())
                    {
                        foreach (var deviceConfigVersionPath in Directory.EnumerateDirectories(deviceModelPath))
                        {
                            var files = Directory.GetFiles(deviceConfigVersionPath);
                            foreach (var file in files)
                            {
                                // The suffix test is case-sensitive, and the name needs no dot
                                // before "owencfg".
                                if (!file.EndsWith("owencfg")) continue;

                                try
                                {
                                    Guid uniqueId;
                                    string name, version, targFilePath, hash;
                                    ReadMetaData(file, out uniqueId, out name, out version, out targFilePath, out hash);

                                    // The model name is the last segment after splitting on a
                                    // backslash only.
                                    var deviceModelName = deviceModelPath.Split('\\').Last();
                                    // The metadata's Path value is resolved against the metadata
                                    // file's folder. An empty value gives the folder itself, and a
                                    // rooted value replaces the folder entirely.
                                    var deviceFilePath = Path.Combine(Path.GetDirectoryName(file), targFilePath);

                                    FileDeviceConfiguration deviceConfiguration = new FileDeviceConfiguration(uniqueId, deviceModelName, name, deviceGroupName, version, hash, deviceFilePath);

                                    deviceConfigurationsMap.Add(deviceConfiguration);
                                }
                                catch (Exception ex)
                                {
                                    // A bad file is logged and skipped, so one unreadable metadata
                                    // file does not stop the rest of the scan.
                                    JalmenexLogging.LogErrorException(typeof(MainCommunication), "FindDevices", file, ex);
                                }
                            }
                        }
                    }
                }
            }

            return deviceConfigurationsMap;
        }

        /// <summary>
        /// Reads only the second line of the file and takes each attribute from it independently.
        /// An attribute that is absent keeps its default, and the name defaults to the file name.
        /// </summary>
        public static void ReadMetaData(string filePath, out Guid uniqueId, out string name, out string version, out string targetFilePath, out string hash)
        {
            FileInfo fileInfo = new System.IO.FileInfo(filePath);

            uniqueId = Guid.Empty;
            name = Path.GetFileName(filePath);
            version = string.Empty;
            targetFilePath = string.Empty;
            hash = string.Empty;

            using (FileStream stream = fileInfo.OpenRead())
            using (StreamReader reader = new StreamReader(stream))
            {
                string packageLine = null;
                // After the loop, packageLine holds the second line. A file with fewer than two
                // lines leaves it null, and Regex.Match then throws ArgumentNullException, which
                // FindDevices catches and logs.
                for (int i = 0; i < 2; i++)
                {
                    packageLine = reader.ReadLine();
                }

                // The lazy `.*?` stops at the first closing quote. Each pattern matches its first
                // occurrence anywhere on the line, including at the end of a longer attribute
                // name, so "Path=" also matches inside an attribute such as TargetPath.
                Match match = Regex.Match(packageLine, @"UniqueId=""(.*?)""", RegexOptions.None);
                if (match.Success)
                {
                    // Guid.Parse throws FormatException on malformed text, and the exception
                    // propagates to the caller.
                    uniqueId = Guid.Parse(match.Groups[1].Value);
                }

                match = Regex.Match(packageLine, @"Name=""(.*?)""", RegexOptions.None);
                if (match.Success)
                {
                    name = match.Groups[1].Value;
                }

                match = Regex.Match(packageLine, @"Version=""(.*?)""", RegexOptions.None);
                if (match.Success)
                {
                    version = match.Groups[1].Value;
                }

                match = Regex.Match(packageLine, @"Path=""(.*?)""", RegexOptions.None);
                if (match.Success)
                {
                    targetFilePath = match.Groups[1].Value;
                }

                match = Regex.Match(packageLine, @"Hash=""(.*?)""", RegexOptions.None);
                if (match.Success)
                {
                    hash = match.Groups[1].Value;
                }
            }
        }


        /// <inheritdoc />
        public void RefreshConfigurations(IEnumerable<ICommunication> communications)
        {
        }

        /// <summary>
        /// Вызывается при закрытии главного окна
        /// </summary>
        public void CleanUp()
        {
        }
    }
}
