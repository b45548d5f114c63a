/*
 * Edits and checks the start and end addresses of a network scan, and writes only accepted values
 * into the shared MainCommunication model. The allowed range depends on the address length.
 * Entered text must be present, numeric, inside the range, and keep start no greater than end.
 * Both fields share one error slot (_errorType and _lastError), which is reported through
 * IDataErrorInfo, so a new error replaces the previous one. While a field's error stands, the
 * model keeps its last accepted value.
 */
using System;
using DevExpress.Mvvm.DataAnnotations;
using DevExpress.Mvvm.POCO;
using FenleLix.Localization.Properties;
using Jalmenex.CommonConfiguration;

namespace FileConfigurationCommunication.InfrastructureLayer.ViewModels;

[POCOViewModel]
public class ScanNetworkViewModel : System.ComponentModel.IDataErrorInfo
{
	/// <summary>
	/// Inclusive upper limits per address length in bits; the cropped 8-bit range is 1 to 247.
	/// </summary>
	private const int MaxAddress11 = 2039;
	private const int MaxAddress8 = 254;
	private const int MaxAddress8Cropped = 247;
	private const int MaxAddress6 = 63;
	private const int MinAddress8Cropped = 1;
	private readonly MainCommunication _model;
	private ValidationError _errorType;
	private string? _lastError;

	/// <summary>
	/// MinAddress starts at 0 and is changed only by the cropped 8-bit case.
	/// </summary>
	public int MaxAddress { get; private set; }

	public int MinAddress { get; private set; }

	public ScanNetworkViewModel(MainCommunication model, int addressLength, bool isAddressCropped = false)
	{
		_model = model;
		SetAddressRange(addressLength, isAddressCropped);
	}

	public void SetAddressRange(int addressLength, bool isAddressCropped = false)
	{
		// Any other length leaves both limits as they were, for example 0 and 0 right after
		// construction.
		switch (addressLength)
		{
			case 6:
				MaxAddress = MaxAddress6;
				break;
			case 11:
				MaxAddress = MaxAddress11;
				break;
			case 8:
				if (isAddressCropped)
				{
					MinAddress = MinAddress8Cropped;
					MaxAddress = MaxAddress8Cropped;
				}
				else
				{
					MaxAddress = MaxAddress8;
				}
				break;
		}

		// Raises change notifications for all properties, so bindings pick up the new limits.
		this.RaisePropertiesChanged();
	}

	public string? AddressStart
	{
		get
		{
			// Only an empty entry (StartValue) blanks the box; after a range error the model's
			// last accepted start is shown.
			return _errorType == ValidationError.StartValue ? string.Empty : _model.AddressStart.ToString();
		}
		set
		{
			// Empty text is an error, and a notification is raised so the box stays empty.
			if (string.IsNullOrEmpty(value))
			{
				_lastError = string.Format(Resources.WrongAddress, MinAddress, MaxAddress);
				_errorType = ValidationError.StartValue;
				this.RaisePropertyChanged((ScanNetworkViewModel vm) => vm.AddressStart);
				return;
			}

			// Out-of-range or non-numeric text raises no notification and leaves the model
			// unchanged.
			if (!ValidateAddressRange(value!))
			{
				_lastError = string.Format(Resources.WrongAddress, MinAddress, MaxAddress);
				_errorType = ValidationError.StartRange;
				return;
			}

			_model.AddressStart = Convert.ToInt32(value);
			// Once accepted, the start is checked against the current end, and that check either
			// clears the error or flags the start.
			ValidateMin();
			this.RaisePropertyChanged((ScanNetworkViewModel vm) => vm.AddressStart);
		}
	}

	public string? AddressEnd
	{
		get
		{
			// Unlike the start, the end box is blanked for both end errors.
			return _errorType is not ValidationError.EndValue and not ValidationError.EndRange ? _model.AddressEnd.ToString() : string.Empty;
		}
		set
		{
			if (string.IsNullOrEmpty(value))
			{
				_lastError = string.Format(Resources.WrongAddress, MinAddress, MaxAddress);
				_errorType = ValidationError.EndValue;
				this.RaisePropertyChanged((ScanNetworkViewModel vm) => vm.AddressEnd);
				return;
			}

			if (!ValidateAddressRange(value!))
			{
				_lastError = string.Format(Resources.WrongAddress, MinAddress, MaxAddress);
				_errorType = ValidationError.EndRange;
				return;
			}

			_model.AddressEnd = Convert.ToInt32(value);
			ValidateMax();
			this.RaisePropertyChanged((ScanNetworkViewModel vm) => vm.AddressEnd);
		}
	}

	/// <summary>
	/// Non-numeric text is out of range.
	/// </summary>
	private bool ValidateAddressRange(string value)
	{
		if (!int.TryParse(value, out var number))
		{
			return false;
		}

		// With the cropped 8-bit range, "0" and "248" fail and "100" passes.
		if (number < MinAddress)
		{
			return false;
		}

		if (number > MaxAddress)
		{
			return false;
		}

		return true;
	}

	private void ValidateMin()
	{
		// For example, start 50 against end 20 flags the start field, although the model already
		// holds 50; when the order is fine, the error is cleared and the end is re-notified so a
		// blanked end box refreshes.
		if (Convert.ToInt32(_model.AddressStart) > Convert.ToInt32(_model.AddressEnd))
		{
			_lastError = Resources.ConfigurationProtocol_RS_AddressMinGreaterThenMaxError;
			_errorType = ValidationError.StartRange;
		}
		else
		{
			_lastError = string.Empty;
			_errorType = ValidationError.None;
			this.RaisePropertyChanged((ScanNetworkViewModel vm) => vm.AddressEnd);
		}
	}

	private void ValidateMax()
	{
		// Mirrors ValidateMin: a bad order is flagged on the end field, and success re-notifies
		// the start.
		if (Convert.ToInt32(_model.AddressStart) > Convert.ToInt32(_model.AddressEnd))
		{
			_lastError = Resources.ConfigurationProtocol_RS_AddressMaxLesserThenMinError;
			_errorType = ValidationError.EndRange;
		}
		else
		{
			_lastError = string.Empty;
			_errorType = ValidationError.None;
			this.RaisePropertyChanged((ScanNetworkViewModel vm) => vm.AddressStart);
		}
	}

	/// <summary>
	/// Returns the stored message only for the field that the current error belongs to, and empty
	/// text for every other column.
	/// </summary>
	public string this[string columnName]
	{
		get
		{
			if (_errorType == ValidationError.None)
			{
				return string.Empty;
			}

			if (_errorType is ValidationError.StartValue or ValidationError.StartRange)
			{
				if ("AddressStart" == columnName)
				{
					return _lastError ?? string.Empty;
				}
			}

			if (_errorType is ValidationError.EndValue or ValidationError.EndRange)
			{
				if ("AddressEnd" == columnName)
				{
					return _lastError ?? string.Empty;
				}
			}

			return string.Empty;
		}
	}

	/// <summary>
	/// Null before any validation has run, and empty text after the last check succeeded.
	/// </summary>
	public string? Error => _lastError;
}
