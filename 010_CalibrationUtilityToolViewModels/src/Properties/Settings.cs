using System.Configuration;

namespace CalibrationUtilityTool.ViewModels.Properties
{
    /// <summary>
    /// The calibration tool's user settings: the name of the case chosen last.
    /// </summary>
    public sealed class Settings : ApplicationSettingsBase
    {
        public static Settings Default { get; } = (Settings) Synchronized(new Settings());

        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string LastSelectedCase
        {
            get { return (string) this[nameof(LastSelectedCase)]; }
            set { this[nameof(LastSelectedCase)] = value; }
        }
    }
}
