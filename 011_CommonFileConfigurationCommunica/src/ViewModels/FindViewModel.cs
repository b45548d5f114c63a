/*
 * Validates a device address, entered as text, against bounds chosen by the address length, for a
 * dialog built on the DevExpress POCO view model pattern. SetAddressLength sets the bounds, and
 * the DeviceAddress setter parses and checks each entry. The last error message is exposed through
 * Error and the IDataErrorInfo indexer so the view can mark the field. While an error is set,
 * DeviceAddress reads as empty; a valid entry clears the error.
 */
using System;
using System.ComponentModel;
using DevExpress.Mvvm.DataAnnotations;
using DevExpress.Mvvm.POCO;
using FenleLix.Localization.Properties;

namespace CommonFileConfigurationCommunication.ViewModels
{
    [POCOViewModel]
    public class FindViewModel : IDataErrorInfo
    {
        private const int MaxAddress11 = 2039;
        private const int MaxAddress8 = 254;
        private const int MaxAddress8Cropped = 247;
        private const int MaxAddress6 = 63;
        private const int MinAddress8Cropped = 1;

        /// <summary>
        /// This initial value is shown until a valid entry replaces it and is never checked against
        /// the bounds.
        /// </summary>
        private string _deviceAddress = "16";
        private string _lastError;

        public FindViewModel(int addressLength, bool isAddressCropped = false)
        {
            SetAddressLength(addressLength, isAddressCropped);
        }

        public string DeviceAddress
        {
            get
            {
                if (!string.IsNullOrEmpty(_lastError))
                    return string.Empty;

                return _deviceAddress;
            }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    // An empty entry is the only rejection that raises a change notification, so
                    // the bound field refreshes and then reads as empty.
                    _lastError = string.Format(Resources.WrongAddress, MinAddress, MaxAddress);
                    this.RaisePropertyChanged(vm => vm.DeviceAddress);
                    return;
                }

                // An out-of-range or non-numeric value is not stored and raises no change
                // notification, so the previous address stays in the field.
                if (ValidateAddressRange(value) == false)
                {
                    _lastError = string.Format(Resources.WrongAddress, MinAddress, MaxAddress);
                    return;
                }
                _deviceAddress = value;

                _lastError = string.Empty;
                this.RaisePropertyChanged(vm => vm.DeviceAddress);
            }
        }

        public int MaxAddress { get; set; }
        /// <summary>
        /// MinAddress stays 0 unless the cropped 8-bit case sets it to 1, and a later call with
        /// another length does not reset it.
        /// </summary>
        public int MinAddress { get; set; }

        // Нужно для блокировки кнопки Ок
        public string Error
        {
            get { return _lastError; }
            set
            {
                _lastError = value;
                this.RaisePropertyChanged(vm => vm.Error);
            }
        }

        /// <summary>
        /// Lengths other than 6, 8 and 11 leave both bounds unchanged. For example, cropped length
        /// 8 gives 1 to 247, uncropped length 8 keeps the current minimum and sets the maximum to
        /// 254, and length 11 allows up to 2039.
        /// </summary>
        public void SetAddressLength(int addressLength, bool isAddressCropped = false)
        {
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

            // Raising change notifications for all properties makes the view re-read the bounds,
            // but the stored address is not rechecked against them.
            this.RaisePropertiesChanged();
        }

        private bool ValidateAddressRange(string value)
        {
            // TryParse uses the current culture and integer style, so " 16" passes while "1.5" or
            // "A" fail, and "-1" parses but is then rejected by the range check.
            if (!int.TryParse(value, out var number))
                return false;

            if (number < MinAddress)
                return false;

            if (number > MaxAddress)
                return false;

            return true;
        }

        /// <summary>
        /// Every column name gets the same message, since there is only one validated field.
        /// </summary>
        public string this[string columnName] => _lastError;
    }
}
