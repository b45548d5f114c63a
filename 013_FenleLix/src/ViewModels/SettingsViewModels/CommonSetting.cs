/*
 * Groups two protocol read/write timeouts and the watch delay for the settings window. The values
 * at construction are kept as a baseline. The setting counts as changed when any current value
 * differs from the baseline, counts as valid when every timeout is valid, and never asks for a
 * restart. Saving asks each timeout to store itself.
 */
using System.Linq;
using Configurer.CommonObjects.Interfaces;
using FenleLix.Localization.Properties;

namespace FenleLix.ViewModels.SettingsViewModels
{
    /// <summary>
    /// Общие настройки: the protocols' read/write timeouts and the watch delay; each keeps its own
    /// range check and storage.
    /// </summary>
    public class CommonSetting : ISetting
    {
        public CommonSetting(ITimeout modbusReadWriteTimeout, ITimeout jalmenexReadWriteTimeout, ITimeout watchDelay)
        {
            ModbusReadWriteTimeout = modbusReadWriteTimeout;
            JalmenexReadWriteTimeout = jalmenexReadWriteTimeout;
            WatchDelay = watchDelay;
            // The baseline is taken in the same order as Timeouts, because SequenceEqual compares
            // by position. For example, a baseline of 1000, 1000, 500 against current values of
            // 1000, 2000, 500 counts as changed.
            _savedValues = Timeouts.Select(timeout => timeout.Value).ToArray();
        }

        private readonly int[] _savedValues;

        public string Caption => Resources.CommonSettingsTxt;
        public string ModbusReadWriteTimeoutText => Resources.CommonSettingsModbusProtocolReadWriteTimeoutTxt;
        public string JalmenexReadWriteTimeoutText => Resources.CommonSettingsJalmenexProtocolReadWriteTimeoutTxt;
        public string WatchDelayText => Resources.CommonSettingsWatchDelayTxt;

        public ITimeout ModbusReadWriteTimeout { get; }
        public ITimeout JalmenexReadWriteTimeout { get; }
        public ITimeout WatchDelay { get; }

        /// <summary>
        /// A new array is built on every access, in the fixed order the baseline relies on.
        /// </summary>
        private ITimeout[] Timeouts => new[] { ModbusReadWriteTimeout, JalmenexReadWriteTimeout, WatchDelay };

        public bool IsValid => Timeouts.All(timeout => timeout.IsValid);
        public bool IsChanged => !Timeouts.Select(timeout => timeout.Value).SequenceEqual(_savedValues);
        public bool IsNeedToRestart => false;

        public void SaveChanged()
        {
            foreach (var timeout in Timeouts)
                timeout.SaveChanges();
        }
    }
}
