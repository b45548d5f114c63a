/*
 * Holds a read/write timeout that is loaded from and saved to application settings. Every
 * assignment is checked against the range 150 to 300000. The result is reported through IsValid
 * and IDataErrorInfo, and PropertyChanged is raised. The same error text is returned for every
 * column name.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Configurer.CommonObjects.Interfaces;
using CommonFileConfigurationCommunication.Properties;
using FenleLix.Localization.Properties;

namespace CommonFileConfigurationCommunication.Communications.Timeouts
{
    public class ModbusReadWriteTimeout : ITimeout, INotifyPropertyChanged, IDataErrorInfo
    {
        #region FIELDS

        /// <summary>
        /// Empty when the value is in range, otherwise the formatted tip. Error and the indexer
        /// both return it.
        /// </summary>
        private string _error;

        #endregion

        #region PROPERTIES

        public int Value
        {
            get
            {
                return _value;
            }
            set
            {
                // The value is stored even when it is out of range. Only IsValid and the error
                // text mark it as invalid.
                _value = value;

                if (ValidateAddressRange(value))
                {
                    IsValid = true;
                    _error = string.Empty;
                }
                else
                {
                    IsValid = false;
                    // Min and Max are passed to the resource tip as format arguments.
                    _error = string.Format(Resources.CommonSettingsProtocolReadWriteTimeoutTip, Min, Max);
                }

                OnPropertyChanged(nameof(Value));
            }
        }

        public bool IsValid { get; set; }

        const int Min = 150;

        const int Max = 300000;

        #endregion
        #region CTOR

        /// <summary>
        /// A null or empty setting falls back to Min, 150. int.Parse throws FormatException on a
        /// non-numeric setting.
        /// </summary>
        public ModbusReadWriteTimeout()
        {
            //инициализация полей строкой, переданной из настроек 
            Value = !string.IsNullOrEmpty(Settings.Default.ModbusReadWriteTimeout) ? int.Parse(Settings.Default.ModbusReadWriteTimeout) : Min;
        }

        #endregion

        #region AUX

        //валидация полей компонента
        private bool ValidateAddressRange(int value)
        {
            // Both bounds are inclusive, so 150 and 300000 pass and 149 fails.
            if (value < Min)
            {
                return false;
            }

            if (value > Max)
            {
                return false;
            }
            return true;
        }

        #endregion

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Writes the current value whether or not IsValid is true, then persists the settings.
        /// </summary>
        public void SaveChanges()
        {
            //передача текущих значений в настройки 
            Settings.Default.ModbusReadWriteTimeout = Value.ToString();
            Settings.Default.Save();
        }

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
        private int _value;
        #region IDataErrorInfo

        /// <summary>
        /// The column name is ignored.
        /// </summary>
        public string this[string columnName] => _error;

        public string Error => _error;

        #endregion

    }
}
