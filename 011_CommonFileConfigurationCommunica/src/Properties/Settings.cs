/*
 * Stores two per-user timeouts, for Jalmenex and Modbus, as strings of milliseconds through
 * ApplicationSettingsBase's indexer. The defaults 160 and 150 apply until a user value is saved.
 */
using System.Configuration;

namespace CommonFileConfigurationCommunication.Properties
{
    /// <summary>
    /// User settings of the file-configured protocols: the read/write timeouts in milliseconds.
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        /// <summary>
        /// One shared instance, wrapped by SettingsBase.Synchronized so that access to its indexer
        /// is synchronized.
        /// </summary>
        public static Settings Default { get; } = (Settings) Synchronized(new Settings());

        [UserScopedSetting]
        [DefaultSettingValue("160")]
        public string JalmenexReadWriteTimeout
        {
            // The indexer key must match the property name, and nameof keeps them in step.
            get { return (string) this[nameof(JalmenexReadWriteTimeout)]; }
            set { this[nameof(JalmenexReadWriteTimeout)] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("150")]
        public string ModbusReadWriteTimeout
        {
            get { return (string) this[nameof(ModbusReadWriteTimeout)]; }
            set { this[nameof(ModbusReadWriteTimeout)] = value; }
        }
    }
}
