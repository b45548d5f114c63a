/*
 * Editable, validated setting for the Jalmenex read/write timeout, loaded from and saved to
 * application settings. Setting Value always stores it, marks it valid only within 160 to 300000
 * and otherwise fills an error text that binding reads through IDataErrorInfo; PropertyChanged
 * fires on every set. SaveChanges writes the value as text and saves the settings, where
 * JalmenexMasterLoader reads it on its next call.
 */
using System.Runtime.CompilerServices;
using Configurer.CommonObjects.Interfaces;
using FenleLix.Localization.Properties;

namespace CommonFileConfigurationCommunication.Communications.Timeouts
{
    public class JalmenexReadWriteTimeout 
        : ITimeout, System.ComponentModel.INotifyPropertyChanged, System.ComponentModel.IDataErrorInfo
    {
        private const int Min = 160;
        private const int Max = 300000;
        private string _error;

        #region Constructor

        public JalmenexReadWriteTimeout()
        {
            // An empty stored setting gives the minimum, 160; any other stored text must parse as
            // an int.
            Value = !string.IsNullOrEmpty(Properties.Settings.Default.JalmenexReadWriteTimeout) ? int.Parse(Properties.Settings.Default.JalmenexReadWriteTimeout) : Min;
        }

        #endregion

        #region Fields and properties

        private int _value;

        public int Value
        {
            get { return _value; }
            set
            {
                // The value is kept even when out of range: 100 is stored with IsValid false, and
                // SaveChanges does not look at IsValid.
                _value = value;
                if (ValidateAddressRange(value))
                {
                    IsValid = true;
                    _error = string.Empty;
                }
                else
                {
                    IsValid = false;
                    // The resource format is filled with the bounds 160 and 300000.
                    _error = string.Format(Resources.CommonSettingsProtocolReadWriteTimeoutTip, Min, Max);
                }
                OnPropertyChanged();
            }
        }

        public bool IsValid
        {
            get; set;
        }

        private bool ValidateAddressRange(int value)
        {
            if (value < Min)
                return false;
            if (value > Max)
                return false;

            return true;
        }

        #endregion

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        public void SaveChanges()
        {
            Properties.Settings.Default.JalmenexReadWriteTimeout = Value.ToString();
            Properties.Settings.Default.Save();
        }

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Every column gets the same message, because only Value is validated.
        /// </summary>
        public string this[string columnName] => _error;

        public string Error => _error;
    }
}
