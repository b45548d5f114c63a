/*
 * Edits a MainCommunication's serial settings and find address, saving each combo-box choice to
 * user settings. The constructor sets up five combo boxes the same way. It picks the entry that
 * matches the saved setting, pushes that value into the model, then subscribes so later changes
 * update the model and save. The address input is validated here, and MainCommunication checks the
 * single error string this class keeps before it allows a search or a replace.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO.Ports;
using System.Linq;
using DevExpress.Mvvm.POCO;
using FenleLix.Localization.Properties;
using Jalmenex.UI.Framework.ViewModels;
using MxCommunicationRS.Properties;
using Resources = FenleLix.Localization.Properties.Resources;
using Settings = MxCommunicationRS.Properties.Settings;

namespace MxCommunicationRS.ViewModels
{
	public class MainViewModel : ViewModelBase, IDataErrorInfo
	{
		private readonly MainCommunication _model;
		/// <summary>
		/// Holds the address error; null or empty means the last input was accepted.
		/// </summary>
		private string _lastError;

		public MainViewModel(MainCommunication model)
		{
			_model = model;

			// Each list pairs a display label with the value written to the model.
			var autoModes = new List<ComboBoxValues>
			                	{
			                		new ComboBoxValues(Resources.ConfigurationProtocol_RS_AutoSettings, true),
			                		new ComboBoxValues(Resources.ManualSettings, false)
			                	};

			var speedValues = new List<ComboBoxValues>
			                  	{
			                  		new ComboBoxValues(115200.ToString(), 115200),
			                  		new ComboBoxValues(57600.ToString(), 57600),
			                  		new ComboBoxValues(38400.ToString(), 38400),
			                  		new ComboBoxValues(19200.ToString(), 19200),
			                  		new ComboBoxValues(9600.ToString(), 9600),
			                  		new ComboBoxValues(4800.ToString(), 4800),
			                  		new ComboBoxValues(2400.ToString(), 2400),
			                  		new ComboBoxValues(1200.ToString(), 1200)
			                  	};


			var dataBitsValues = new List<ComboBoxValues>
			                     	{
			                     		new ComboBoxValues(8.ToString(), 8),
			                     		new ComboBoxValues(7.ToString(), 7)
			                     	};

			var paritySettings = new List<ComboBoxValues>
			                     	{
			                     		new ComboBoxValues(Resources.NoParity, Parity.None),
			                     		new ComboBoxValues(Resources.EvenParity, Parity.Even),
			                     		new ComboBoxValues(Resources.OddParity, Parity.Odd),
			                     		new ComboBoxValues(Resources.MarkerParity, Parity.Mark),
			                     		new ComboBoxValues(Resources.SpaceParity, Parity.Space)
			                     	};

			var stopBitValues = new List<ComboBoxValues>
			                    	{
			                    		new ComboBoxValues(1.ToString(), StopBits.One),
			                    		new ComboBoxValues(1.5.ToString(CultureInfo.CurrentCulture), StopBits.OnePointFive),
			                    		new ComboBoxValues(2.ToString(), StopBits.Two)
			                    	};

			ConnectionSettings = ViewModelSource.Create(() => new TitledComboBoxViewModel(Resources.ConnectionSettings, autoModes));
			// When the saved value matches no entry, such as a saved speed of 300, the combo keeps
			// its existing selection and that value goes to the model instead. These writes
			// replace the defaults MainCommunication set before creating this view model.
			var connectionSetting = ConnectionSettings.PossibleValues.FirstOrDefault(val => val.Value.Equals(Settings.Default.IsAuto));
			ConnectionSettings.SelectedValue = connectionSetting ?? ConnectionSettings.SelectedValue;
			_model.IsAuto = (bool)ConnectionSettings.SelectedValue.Value;
			ConnectionSettings.ValueChanged += (value, args) =>
			                                   	{
			                                   		// Switching auto mode also raises
			                                   		// SettingsVisibility, so the manual settings show or
			                                   		// hide.
			                                   		_model.IsAuto = (bool) value;
			                                   		Settings.Default.IsAuto = _model.IsAuto;
			                                   		Settings.Default.Save();
			                                   		OnPropertyChanged<bool>(() => SettingsVisibility);
			                                   	};

			SpeedSettings = ViewModelSource.Create(() => new TitledComboBoxViewModel(Resources.Speed, speedValues));
			var speedSetting = SpeedSettings.PossibleValues.FirstOrDefault(val => val.Value.Equals(Settings.Default.Speed));
			SpeedSettings.SelectedValue = speedSetting ?? SpeedSettings.SelectedValue;
			_model.BaudRate = (int)SpeedSettings.SelectedValue.Value;
			SpeedSettings.ValueChanged += (value, args) =>
			                              	{
			                              		_model.BaudRate = (int) value;
			                              		Settings.Default.Speed = _model.BaudRate;
			                              		Settings.Default.Save();
			                              	};
			DataBitsSettings = ViewModelSource.Create(() => new TitledComboBoxViewModel(Resources.DataBits, dataBitsValues));
			var dataBitSetting = DataBitsSettings.PossibleValues.FirstOrDefault(val => val.Value.Equals(Settings.Default.DataBits));
			DataBitsSettings.SelectedValue = dataBitSetting ?? DataBitsSettings.SelectedValue;
			_model.DataBits = (int)DataBitsSettings.SelectedValue.Value;
			DataBitsSettings.ValueChanged += (value, args) =>
			                                 	{
			                                 		_model.DataBits = (int) value;
			                                 		Settings.Default.DataBits = _model.DataBits;
			                                 		Settings.Default.Save();
			                                 	};
			ParitySettings = ViewModelSource.Create(() => new TitledComboBoxViewModel(Resources.Parity, paritySettings));
			var paritySetting = ParitySettings.PossibleValues.FirstOrDefault(val => val.Value.Equals(Settings.Default.Parity));
			ParitySettings.SelectedValue = paritySetting ?? ParitySettings.SelectedValue;
			_model.Parity = (Parity)ParitySettings.SelectedValue.Value;
			ParitySettings.ValueChanged += (value, args) =>
			                               	{
			                               		_model.Parity = (Parity) value;
			                               		Settings.Default.Parity = _model.Parity;
			                               		Settings.Default.Save();
			                               	};
			StopBitSettings = ViewModelSource.Create(() => new TitledComboBoxViewModel(Resources.StopBits, stopBitValues));
			var stopBitSetting = StopBitSettings.PossibleValues.FirstOrDefault(val => val.Value.Equals(Settings.Default.StopBits));
			StopBitSettings.SelectedValue = stopBitSetting ?? StopBitSettings.SelectedValue;
			_model.StopBits = (StopBits)StopBitSettings.SelectedValue.Value;
			StopBitSettings.ValueChanged += (value, args) =>
			                                {
			                                	_model.StopBits = (StopBits) value;
			                                	Settings.Default.StopBits = _model.StopBits;
			                                	Settings.Default.Save();
			                                };
		}

		/// <summary>
		/// Manual settings are shown only while auto mode is off.
		/// </summary>
		public bool SettingsVisibility => !_model.IsAuto;

		public TitledComboBoxViewModel ConnectionSettings { get; private set; }

		public TitledComboBoxViewModel SpeedSettings { get; private set; }

		public TitledComboBoxViewModel DataBitsSettings { get; private set; }

		public TitledComboBoxViewModel ParitySettings { get; private set; }

		public TitledComboBoxViewModel StopBitSettings { get; private set; }

		public string FindAddress
		{
			// While an error is pending, the getter returns an empty string instead of the model's
			// address.
			get { return string.IsNullOrEmpty(_lastError) ? _model.FindAddress.ToString() : string.Empty; }
			set
			{
				// Empty input records the error and leaves the model address unchanged, which also
				// blocks searching.
				if (string.IsNullOrEmpty(value))
				{
					_lastError = Resources.ModbusAddressValueError;
					OnPropertyChanged(() => FindAddress);
					return;
				}
				// Non-numeric or out-of-range input, such as 300 or a blank, is rejected by
				// passing the model's current address back through this setter. That value passes
				// validation, clears any error and raises the change, so the box reverts.
				if (!ValidateAddressRange(value))
				{
					FindAddress = _model.FindAddress.ToString();
					return;
				}

				// Conversion cannot fail here because the value was already parsed during
				// validation.
				_model.FindAddress = Convert.ToInt32(value);

				_lastError = string.Empty;
				OnPropertyChanged(() => FindAddress);
			}
		}

		/// <summary>
		/// Accepts integers from 1 to 247 inclusive: 0 and 248 fail, while 1 and 247 pass.
		/// </summary>
		private static bool ValidateAddressRange(string value)
		{
			int number;
			if (!int.TryParse(value, out number))
				return false;
			if (number < MainCommunication.MinAddress)
				return false;
			if (number > MainCommunication.MaxAddress)
				return false;
			return true;
		}

		/// <summary>
		/// Every column reports the same address error, so any bound field shows it.
		/// </summary>
		public string this[string columnName]
		{
            get { return _lastError; }
		}

		public string Error
		{
            get { return _lastError; }
		}
	}
}
