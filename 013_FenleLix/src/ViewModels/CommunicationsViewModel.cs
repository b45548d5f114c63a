/*
 * Backs a connection settings view. Channels are gathered from all supplied communications,
 * de-duplicated and ordered by Priority, and choosing a channel narrows Protocols to the
 * communications that list it. Setting Protocols selects its first entry, and selecting a protocol
 * checks the scan or find radio button, swaps in that protocol's view and refreshes
 * IsScanNetworkVisible. This chain runs from SelectedChannel down to CurrentProtocolView on every
 * assignment.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Configurer.CommonObjects.CommunicationClasses;
using FenleLix.InfrastructureLayer.Adapters;
using Jalmenex.UI.Framework.ViewModels;

namespace FenleLix.ViewModels
{
	public class CommunicationsViewModel : ViewModelBase
	{
		#region Private fields

		private IEnumerable<CommunicationChannel> _channels;
		private List<ICommunication> _protocols;
		private ICommunication _selectedProtocol;
		private Visibility _isProtocolVisible;
		private CommunicationChannel _selectedChannel;
		private ContentControl _currentProtocolView;

		#endregion Private fields

		#region Constructors

		public CommunicationsViewModel(IEnumerable<ICommunication> communications)
		{
			var commos = new List<CommunicationChannel>();
			// The input is materialized once, so the sequence is enumerated a single time and the
			// later filtering in SelectedChannel works on a fixed list.
			var communicationsList = communications.ToList();

			foreach (var communication in communicationsList)
				commos.AddRange(communication.Channels);

			// Distinct relies on CommunicationChannel equality, so a channel shared by several
			// communications appears only once.
			Channels = commos.Distinct().OrderBy(ch => ch.Priority).ToList();
			Communications = communicationsList;
			ScanRadioButton = new RadioButtonViewModel
			{
				IsEnabled = true,
				Text = FenleLix.Localization.Properties.Resources.FindMultipleDevicesTxt
			};
			FindRadioButton = new RadioButtonViewModel
			{
				IsEnabled = true,
				Text = FenleLix.Localization.Properties.Resources.FindSingleDeviceTxt
			};

			// The radio buttons must exist before the first channel is selected, because that
			// selection reaches the SelectedProtocol setter, which sets IsChecked on one of them.
			var channels = Channels; 
			if (channels != null && channels.Any())
			{
				SelectedChannel = channels.FirstOrDefault();
			}
		}

		#endregion Constructors

		#region Properties

		public IEnumerable<ICommunication> Communications { get; private set; }

		public IEnumerable<CommunicationChannel> Channels
		{
			get { return _channels; }
			private set
			{
				_channels = value;
				OnPropertyChanged(() => Channels);
			}
		}

		public List<ICommunication> Protocols
		{
			get { return _protocols; }
			private set
			{
				_protocols = value;
				// First() throws on an empty list, so every assigned list needs at least one
				// protocol; the protocol chooser is Visible only when there are two or more.
				SelectedProtocol = value.First();
				IsProtocolVisible = _protocols.Count > 1 ? Visibility.Visible : Visibility.Collapsed;
				OnPropertyChanged(() => Protocols);
			}
		}

		public ICommunication SelectedProtocol
		{
			get { return _selectedProtocol; }
			set
			{
				_selectedProtocol = value;

				// A protocol that supports network scan defaults to scan mode, and any other
				// protocol defaults to single-device find mode.
				if (SelectedProtocol.IsNetworkScanAvailable)
				{
					ScanRadioButton.IsChecked = true;
				}
				else
				{
					FindRadioButton.IsChecked = true;
				}

				CurrentProtocolView = SelectedProtocol.CommonProtocolView;
				OnPropertyChanged(() => SelectedProtocol);
				OnPropertyChanged(() => IsScanNetworkVisible);
			}
		}
		public Visibility IsProtocolVisible
		{
			get { return _isProtocolVisible; }
			private set
			{
				// PropertyChanged is raised only when the value actually changes.
				if (_isProtocolVisible == value)
					return;

				_isProtocolVisible = value;
				OnPropertyChanged(() => IsProtocolVisible);
			}
		}

		public Visibility IsScanNetworkVisible => SelectedProtocol.IsNetworkScanAvailable 
			? Visibility.Visible
			: Visibility.Collapsed;

		public CommunicationChannel SelectedChannel
		{
			get { return _selectedChannel; }
			set
			{
				_selectedChannel = value;
				// Each channel in Channels came from at least one communication, so filtering by
				// it leaves a non-empty list for the Protocols setter.
				Protocols = Communications.Where(com => com.Channels.Contains(value)).ToList();
				OnPropertyChanged(() => SelectedChannel);
			}
		}

		public ContentControl CurrentProtocolView
		{
			get { return _currentProtocolView; }
			set
			{
				_currentProtocolView = value;
				OnPropertyChanged(() => CurrentProtocolView);
			}
		}

		/// <summary>
		/// The mode is Scan when the scan radio button is checked and Find otherwise, whatever the
		/// find button's own state.
		/// </summary>
		public NetworkSearchMode ScanNetworkMode => ScanRadioButton.IsChecked
			? NetworkSearchMode.Scan
			: NetworkSearchMode.Find;

		public string TabHeaderTxt { get; set; }

		#region Локализованные строки

		public string ChannelTxt => FenleLix.Localization.Properties.Resources.ChannelTxt;

		public string ProtocolSettingsTxt => FenleLix.Localization.Properties.Resources.ProtocolSettingsTxt;

		public string ProtocolTxt => FenleLix.Localization.Properties.Resources.ProtocolTxt;

		public string NetworkSettingsTxt => FenleLix.Localization.Properties.Resources.NetworkSettingsTxt;

		#endregion Локализованные строки

		public RadioButtonViewModel ScanRadioButton { get; private set; }

		public RadioButtonViewModel FindRadioButton { get; private set; }

		#endregion Properties
	}
}
