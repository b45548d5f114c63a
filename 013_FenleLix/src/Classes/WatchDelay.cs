/*
 * Editable read-interval setting stored as a string in WatchDelayWrapper.Value. The constructor
 * loads it, using 100 when the stored string is empty, and SaveChanges writes it back. Each
 * assignment to Value stores the number even when it is out of range, updates IsValid and the
 * error text, and raises PropertyChanged. This lets bindings that use IDataErrorInfo show the
 * range message.
 */
using Configurer.CommonObjects.Interfaces;
using FenleLix.Localization.Properties;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using WatchCommonAccessLibrary;

namespace FenleLix.Classes
{
    /// <summary>
    /// Обертка для настоек интрервала чтения
    /// </summary>
    public class WatchDelay : ITimeout, INotifyPropertyChanged, IDataErrorInfo
    {
        /// <summary>
        /// Bounds are inclusive: 100 and 300000 pass, while 99 and 300001 fail.
        /// </summary>
        private const int Min = 100;
        private const int Max = 300000;

        private string _error;
        private int _value;

        public int Value
        {
            get => _value;
            set
            {
                _value = value;
                if (ValidateAddressRange(value))
                {
                    IsValid = true;
                    _error = string.Empty;
                }
                else
                {
                    IsValid = false;
                    _error = string.Format(Resources.CommonSettingsWatchDelayTip, Min, Max);
                }
                OnPropertyChanged();
            }
        }

        public bool IsValid { get; set; }

        public WatchDelay()
        {
            // A stored number outside the range is loaded and only marked invalid; a stored string
            // that is not a number makes int.Parse throw.
            Value = !string.IsNullOrEmpty(WatchDelayWrapper.Value) ?
                        int.Parse(WatchDelayWrapper.Value) : Min;
        }

        /// <summary>
        /// Входит ли адрес в заданный диапазон
        /// </summary>
        private bool ValidateAddressRange(int value)
        {
            if (value < Min ||  value > Max)
            {
                return false;
            }
            return true;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Saves whatever Value holds, whether or not IsValid is true.
        /// </summary>
        public void SaveChanges()
        {
            WatchDelayWrapper.Value = Value.ToString();
        }

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Every column name returns the same text, which is empty while the value is valid.
        /// </summary>
        public string this[string columnName] => _error;
        public string Error => _error;
    }
}
