/*
 * Edits the address range to scan as text fields over the model's AddressStart and AddressEnd,
 * with IDataErrorInfo reporting. Each setter parses and bounds-checks the text first, then writes
 * it to the model and checks the pair's order. Both setters share one error slot, so a valid edit
 * to either field clears an error left on the other.
 */
using System.ComponentModel;
using Jalmenex.UI.Framework.ViewModels;
using Resources = FenleLix.Localization.Properties.Resources;

namespace MxCommunicationRS.ViewModels
{
	/// <summary>
	/// Edits the scanned address range of MainCommunication (MinAddress..MaxAddress). Only one error
	/// is kept at a time and reported against the field it belongs to; Error blocks search and
	/// replace in MainCommunication.
	/// </summary>
	public class ScanNetworkViewModel : ViewModelBase, IDataErrorInfo
	{
		private readonly MainCommunication _model;
		/// <summary>
		/// Which field the current error belongs to and whether it is a parse or an order error;
		/// None once an edit passes both checks.
		/// </summary>
		private ValidationError _errorType;
		/// <summary>
		/// Null until the first edit, then the message of the current error, or empty once cleared.
		/// </summary>
		private string _lastError;

		public ScanNetworkViewModel(MainCommunication model)
		{
			_model = model;
		}

		public string AddressStart
		{
			// After an unparsable entry the field reads back blank rather than the model's last
			// good address.
			get { return _errorType == ValidationError.StartValue ? string.Empty : _model.AddressStart.ToString(); }
			set
			{
				// On a parse or bounds failure the model is left unchanged and only this field is
				// refreshed.
				if (!TryParseAddress(value, out var address))
				{
					SetError(ValidationError.StartValue, Resources.ModbusAddressValueError);
					OnPropertyChanged(() => AddressStart);
					return;
				}

				// The address is stored even when it ends up above the end; the order error is
				// reported but not undone.
				_model.AddressStart = address;
				if (_model.AddressStart > _model.AddressEnd)
					SetError(ValidationError.StartRange, Resources.ConfigurationProtocol_RS_AddressMinGreaterThenMaxError);
				else
					SetError(ValidationError.None, string.Empty);
				// Both fields are refreshed so the grid re-reads their errors; with start 10 and
				// end 5, setting end to 20 clears the start field's error too.
				OnPropertyChanged(() => AddressStart);
				OnPropertyChanged(() => AddressEnd);
			}
		}

		public string AddressEnd
		{
			get { return _errorType == ValidationError.EndValue ? string.Empty : _model.AddressEnd.ToString(); }
			set
			{
				if (!TryParseAddress(value, out var address))
				{
					SetError(ValidationError.EndValue, Resources.ModbusAddressValueError);
					OnPropertyChanged(() => AddressEnd);
					return;
				}

				_model.AddressEnd = address;
				if (_model.AddressStart > _model.AddressEnd)
					SetError(ValidationError.EndRange, Resources.ConfigurationProtocol_RS_AddressMaxLesserThenMinError);
				else
					SetError(ValidationError.None, string.Empty);
				OnPropertyChanged(() => AddressEnd);
				OnPropertyChanged(() => AddressStart);
			}
		}

		private static bool TryParseAddress(string value, out int address)
		{
			// Text that is not an integer, or lies outside MinAddress..MaxAddress, fails.
			return int.TryParse(value, out address) && address >= MainCommunication.MinAddress && address <= MainCommunication.MaxAddress;
		}

		private void SetError(ValidationError errorType, string error)
		{
			_errorType = errorType;
			_lastError = error;
		}

		public string this[string columnName]
		{
			get
			{
				// The message goes only to the field named by the error kind; every other column
				// gets an empty string.
				if (_errorType == ValidationError.StartValue || _errorType == ValidationError.StartRange)
					return columnName == nameof(AddressStart) ? _lastError : string.Empty;
				if (_errorType == ValidationError.EndValue || _errorType == ValidationError.EndRange)
					return columnName == nameof(AddressEnd) ? _lastError : string.Empty;
				return string.Empty;
			}
		}

		public string Error => _lastError;
	}
}
