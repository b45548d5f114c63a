/*
 * Serial-line device protocol, exported through MEF as an ICommunication. It holds the serial
 * settings and find address that MainViewModel writes into its properties. It scans an address
 * range or reads one address through ReadConfigurationService, builds offline devices from
 * discovered configuration files, and rebuilds device communications for a chosen serial port.
 * Every read or rebuild turns the current properties into serial settings through
 * GetCommunicationSettings, so auto mode overrides whatever manual values are stored.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Drawing;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Controls;
using CommonMxCommunication;
using CommonMxCommunication.Communications;
using CommonMxCommunication.DeviceStructs;
using CommonMxCommunication.Factories;
using CommonMxCommunication.Helpers;
using CommonMxCommunication.InfrastructureLayer.Details.Services;
using CommonMxCommunication.Interfaces;
using CommonMxCommunication.Services;
using MxCommunicationRS.Communications;
using MxCommunicationRS.InfrastructureLayer.Details.Services;
using MxCommunicationRS.ViewModels;
using MxCommunicationRS.Views;
using Configurer.CommonObjects.CommunicationClasses;
using Configurer.CommonObjects.DeviceInfoClasses;
using Configurer.CommonObjects.Interfaces;
using Configurer.CommonObjects.ProjectClasses;
using Jalmenex.Common.Tools.Logging;
using FenleLix.Brand.Properties;
using Resources = FenleLix.Localization.Properties.Resources; 
using Device = Configurer.CommonObjects.ProjectClasses.Device;

namespace MxCommunicationRS
{
	[Export(typeof(ICommunication))]
	public class MainCommunication : ICommunication
	{
		/// <summary>
		/// Inclusive address range: the default for scans, and the bounds MainViewModel validates
		/// the find address against. The largest value, 247, fits in the byte each address is cast
		/// to.
		/// </summary>
		public const int MaxAddress = 247;
		public const int MinAddress = 1;
		/// <summary>
		/// Fixed serial settings used in place of the configured ones whenever IsAuto is true.
		/// </summary>
		private const int AutoBaudRate = 115200;
		private const Parity AutoParity = Parity.None;
		private const int AutoDataBits = 8;
		private const StopBits AutoStopBits = StopBits.One;

		private readonly DiscoverConfigurationsService _discoverConfigurationsService;

		private readonly MainViewModel _mainViewModel;
		private readonly ScanNetworkViewModel _scanNetworkViewModel;

		private readonly List<Type> _knownTypes = new List<Type>() { typeof(MxRsDeviceCommunication) };

		private readonly ReadConfigurationService _readConfigurationService;

		/// <summary>
		/// Filled at construction and rebuilt by RefreshConfigurations; exposed read-only through
		/// DeviceConfigurations.
		/// </summary>
		private readonly List<IDeviceConfiguration> _deviceConfigurations = new List<IDeviceConfiguration>();
		private readonly UpdateAlgorithmParametersService _updateAlgorithmParametersService;

		public bool Visible => true;
		public int FindAddress { get; set; }
		public int AddressStart { get; set; }

		public int AddressEnd { get; set; }
		public int BaudRate { get; set; }
		public Parity Parity { get; set; }
		public int DataBits { get; set; }
		public StopBits StopBits { get; set; }
		public bool IsAuto { get; set; }

		/// <summary>
		/// Enumerated again on every read, so GetChannel sees the ports present at the time of the
		/// call.
		/// </summary>
		public IEnumerable<CommunicationChannel> Channels => SerialPortChannel.GetSerialPortChannels(255);
		public string Title => FenleLix.Brand.Properties.Resources.MxProtocolName;
		public string ProtocolName => FenleLix.Localization.Properties.Resources.MxProtocol;
		/// <summary>
		/// Each view property creates a new view on every get, bound to a shared view model, so all
		/// views edit the same settings on this instance.
		/// </summary>
		public ContentControl ScanContentControl => new ScanView {
		                                                          	DataContext = _scanNetworkViewModel
		                                                          };

		public ContentControl PortContentControl => null;

		public ContentControl FindDeviceContentControl
		{
			get { return new FindView(){DataContext = _mainViewModel}; }
		}

		public ContentControl CommonProtocolView
		{
			get
			{
				return new CommonView{
				                     	DataContext = _mainViewModel
				                     };
			}
		}

		public ContentControl ReplaceCommunicationView => new ReplaceView{
		                                                                 	DataContext = _mainViewModel
		                                                                 };

		public bool IsNetworkScanAvailable => true;

		public bool IsNetworkFindAvailable => true;

		/// <summary>
		/// Builds a new list on every call, combining this protocol's communication type with the
		/// Modbus connection's types.
		/// </summary>
		public List<Type> KnownTypes => _knownTypes.Concat(DeviceModbusConnection.KnownTypes).ToList();

		public IReadOnlyList<IDeviceConfiguration> DeviceConfigurations => _deviceConfigurations;

		/// <summary>
		/// Defaults are set before the view models are created because MainViewModel's constructor
		/// overwrites IsAuto and the serial settings with the saved user settings. Reordering these
		/// steps would let the defaults win over the saved choices.
		/// </summary>
		public MainCommunication()
		{
			_discoverConfigurationsService = new DiscoverConfigurationsService();
			_readConfigurationService = new ReadConfigurationService();
			_updateAlgorithmParametersService = new UpdateAlgorithmParametersService();

			FindAddress = 1;
			AddressStart = MinAddress;
			AddressEnd = MaxAddress;
			BaudRate = AutoBaudRate;
            Parity = Parity.None;
			DataBits = AutoDataBits;
			StopBits = AutoStopBits;

			_mainViewModel = new MainViewModel(this);
			_scanNetworkViewModel = new ScanNetworkViewModel(this);

			_deviceConfigurations.AddRange(_discoverConfigurationsService.DiscoverConfigurations());
		}

		/// <summary>
		/// Probes each address from AddressStart to AddressEnd in turn, awaiting one read before
		/// starting the next; a range of 1 to 3 reads 1, then 2, then 3. A null result counts as no
		/// device and is skipped, while a found device is added and reported through progress.
		/// Cancellation is checked before each address and returns the devices found so far. A
		/// failing address is logged and the scan moves on.
		/// </summary>
		public async Task<List<Device>> ScanNetworkAsync(CommunicationChannel channel, string password,
		                                                 IProgress<ScanNetworkAsyncProgress> progress,
		                                                 CancellationToken cancellationToken)
		{
			var device = new List<Device>();
			var communicationSettings = GetCommunicationSettings();
			for(int i = AddressStart; i <= AddressEnd; ++i)
			{
				if (cancellationToken.IsCancellationRequested)
					return device;

				try
				{
					// The serial settings were built once before the loop, so settings changed
					// during a scan do not affect it.
					var readConfigurationAsync = await _readConfigurationService.ReadConfigurationAsync((byte)i, channel,
						communicationSettings, password, cancellationToken);
					if (readConfigurationAsync != null)
					{
						device.Add(readConfigurationAsync);
						progress.Report(new ScanNetworkAsyncProgress(readConfigurationAsync));
					}
				}
				catch (Exception ex)
				{
					JalmenexLogging.LogErrorException(typeof(MainCommunication), nameof(ScanNetworkAsync), "", ex);
				}
			}
			return device;
		}

		/// <summary>
		/// Reads only FindAddress. Whatever the read returns, including null, and any exception
		/// pass straight to the caller, unlike in the scan.
		/// </summary>
		public async Task<Device> FindDeviceAsync(CommunicationChannel channel, string password, CancellationToken cancellationToken)
		{
			return await _readConfigurationService.ReadConfigurationAsync((byte)FindAddress, channel, GetCommunicationSettings(),
				password, cancellationToken);
		}

		/// <summary>
		/// True only while neither view model reports an error, for example after MainViewModel
		/// rejects an empty find address.
		/// </summary>
		public bool CanSearchDevice
		{
			get { return string.IsNullOrWhiteSpace(_mainViewModel.Error) && string.IsNullOrWhiteSpace(_scanNetworkViewModel.Error); }
		}

		public bool CanReplaceCommunication
		{
			get
			{
				return string.IsNullOrWhiteSpace(_mainViewModel.Error) &&
				       string.IsNullOrWhiteSpace(_scanNetworkViewModel.Error);
			}
		}

		/// <summary>
		/// Builds an offline device from a configuration file synchronously and wraps it in a
		/// completed task. Any exception is logged and rethrown to the caller directly rather than
		/// through the task. The steps run in order: deserialize the file into a structure, run the
		/// function analyst over the structure and communication, construct the device around an
		/// offline communication made from that communication's services and images, set tree
		/// options on every node, then update algorithm parameters.
		/// </summary>
		public Task<Device> ReadConfiguration(IDeviceConfiguration configuration)
		{
			var additionalStatuses = new List<AdditionalStatus>();
			try
			{
				// Bundle must be a file path; any other object gives null, and the file read then
				// fails into the catch block.
				var pathToFile = configuration.Bundle as string;
				// Placeholder address and port with zeroed serial settings; UpdateCommunication
				// can rebuild it for a real serial channel.
				var communication = new MxRsDeviceCommunication("1", 0, Parity.None, 0, StopBits.None, "", "");
				var structDevice = new DeviceSerializer(CryptoHelper.Encrypt(File.ReadAllBytes(pathToFile), "1234", PaddingMode.None), string.Empty, "4", additionalStatuses)
					.ReadConfiguration("1234");
				AnalystsFactory.GetDeviceFunctionAnalyst("4").ServiceAnalysys(structDevice, (MxDeviceCommunication) communication, additionalStatuses);
				ITreeOptionAnalist treeOptionAnalist = CommonMxCommunication.Factories.AnalystsFactory.GetTreeOptionAnalist("4");
				// The offline communication takes the services the communication holds after the
				// analyst has run.
				var device = new DeviceConstructor().ConstructDevice(structDevice,
						new DeviceOfflineCommunication((IReadOnlyDictionary<string, IDeviceService>)communication.GetServices(), communication.OnlineImage,
							communication.OfflineImage, Title, "4"), additionalStatuses);
				foreach (var node in structDevice.AllNodesFlatten)
					treeOptionAnalist.SetNodeOptions(node, additionalStatuses);
				_updateAlgorithmParametersService.Update((MxDeviceCommunication)communication, device.AllDeviceParameters);
				// The returned Device carries the placeholder communication, not the offline one,
				// together with the statuses collected by every step.
				return Task.FromResult(new Device(device.RootParameterCatalogue, (IDeviceCommunication) communication, configuration.Name, (IList<AdditionalStatus>) additionalStatuses));
			}
			catch (Exception ex)
			{
				JalmenexLogging.LogErrorException(typeof(MainCommunication), "ReadConfiguration", configuration.Name, ex.Message, ex);
				throw;
			}
		}

		/// <summary>
		/// Rebuilds a communication for a serial channel, using FindAddress as the address and the
		/// current settings. Non-serial channels, and communication types other than the two
		/// handled, raise ArgumentException.
		/// </summary>
		public IDeviceCommunication UpdateCommunication(IDeviceCommunication communication, CommunicationChannel channel,
		                                                Bitmap onlineImage = null, Bitmap offlineImage = null, string channelName = "")
		{
			if (!(channel is SerialPortChannel channelSerial))
				throw new ArgumentException(channel.GetType().FullName);
			var communicationSettings = GetCommunicationSettings();
            IDeviceCommunication iDeviceCommunication;
            if (communication is MxDeviceCommunication communicationMx)
			{
				// Version and algorithm parameters carry over only when at least one of name,
				// group or number is non-empty. Otherwise the version is empty and no parameters
				// are passed.
				if (!string.IsNullOrEmpty(communicationMx.AlgorithmName) || !string.IsNullOrEmpty(communicationMx.AlgorithmGroup) || !string.IsNullOrEmpty(communicationMx.AlgorithmNumber))
					iDeviceCommunication = new MxRsDeviceCommunication(communicationMx.CommunicationServices, FindAddress.ToString(), communicationSettings.BaudRate, communicationSettings.Parity, communicationSettings.DataBits, communicationSettings.StopBits, channelSerial.PortName, communicationMx.Version, new AlgorithmParameters(communicationMx.AlgorithmName, communicationMx.AlgorithmGroup, communicationMx.AlgorithmNumber));
				else
					iDeviceCommunication = new MxRsDeviceCommunication(communicationMx.CommunicationServices, FindAddress.ToString(), communicationSettings.BaudRate, communicationSettings.Parity, communicationSettings.DataBits, communicationSettings.StopBits, channelSerial.PortName, "", null);
			}
			else if (communication is DeviceOfflineCommunication communicationOffline)
				iDeviceCommunication = new MxRsDeviceCommunication(communicationOffline.PossibleDeviceServices, FindAddress.ToString(), communicationSettings.BaudRate, communicationSettings.Parity, communicationSettings.DataBits, communicationSettings.StopBits, channelSerial.PortName, "");
			else
				throw new ArgumentException($"Communication type {communication.GetType()} not supported");

			return iDeviceCommunication;
		}

		/// <summary>
		/// Takes the port from the first service that needs a communication, but only if that
		/// service's settings are serial. It then matches the port against the ports enumerated now
		/// and returns null when none matches.
		/// </summary>
		public CommunicationChannel GetChannel(IDeviceCommunication communication)
		{
			string port = (communication.GetServices().Values)
				.OfType<ICommunicationRequiredService>().FirstOrDefault()?.Communication.GetCommunicationSettings() is SerialCommunicationSettings settings ? settings.Port : string.Empty;

			return Channels.OfType<SerialPortChannel>().FirstOrDefault(c => c.PortName.Equals(port));
		}

		/// <summary>
		/// Same lookup as GetChannel, but returns the port name itself, or an empty string, without
		/// checking that the port exists.
		/// </summary>
		public string GetChannelName(IDeviceCommunication communication)
		{
			return (communication.GetServices().Values)
				.OfType<ICommunicationRequiredService>().FirstOrDefault()?.Communication.GetCommunicationSettings() is SerialCommunicationSettings
					settings
				? settings.Port
				: string.Empty;
		}

		/// <summary>
		/// Clears the list before rediscovering, so repeated refreshes do not duplicate entries.
		/// </summary>
		public void RefreshConfigurations(IEnumerable<ICommunication> communications)
		{
			_deviceConfigurations.Clear();
			_deviceConfigurations.AddRange(_discoverConfigurationsService.DiscoverConfigurations());
		}

		/// <summary>
		/// With IsAuto set the stored values are ignored: a stored 9600 baud with even parity still
		/// yields 115200 baud, no parity, 8 data bits and one stop bit.
		/// </summary>
		private SerialCommunicationSettings GetCommunicationSettings() => new SerialCommunicationSettings { BaudRate = IsAuto ? AutoBaudRate : BaudRate, Parity = IsAuto ? AutoParity : Parity, DataBits = IsAuto ? AutoDataBits : DataBits, StopBits = IsAuto ? AutoStopBits : StopBits };

		public void CleanUp()
		{

		}
	}
}
