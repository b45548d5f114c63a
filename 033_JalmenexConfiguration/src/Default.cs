/*
 * Centralizes folder, file and registry locations plus a few tool settings. Machine-wide data
 * (device configurations, firmware, calibration tool files) is rooted in the common application
 * data folder, while analytics sits under the user's roaming application data folder. Most paths
 * are static readonly fields computed once when the class is first used; members written as
 * properties are re-evaluated on each read, and FirmwarePackageRepositoryAddress reads the user
 * settings each time.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;

#pragma warning disable CA1707 // Identifiers should not contain underscores

namespace Jalmenex.Configuration
{
    [SuppressMessage("Microsoft.Naming", "CA1707:IdentifiersShouldNotContainUnderscores", Justification = "<Ожидание>")]
    public static class Default
    {
        /// <summary>
        /// Static initializers run in declaration order, so these two roots must stay above every
        /// field that combines them.
        /// </summary>
        public static readonly string ProgramDataPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
        public static readonly string UserAppDataPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);

        public static readonly string LocalizationWizardRegistryKey = "Language";
        /// <summary>
        /// Relative subfolder appended to ProgramDataPath for the configuration and firmware
        /// folders; the backslash makes it two folder levels on Windows.
        /// </summary>
        public static readonly string AppDataPath = @"Jalmenex\UniversalConfigurer";
        public static readonly string SoftwarePath = @"JALMENEX\JALMENEX_Configurator";
        public static readonly string LocalizationWizardRegistryPath = @"SOFTWARE\Jalmenex\FenleLix\Settings";
        public static readonly string LogDataPath = "LogData";
        public static readonly string SnifferLogDataPath = "LogSniffer";
        public static readonly string WatchLogDataPath = "LogWatch";
        /// <summary>
        /// Depends on UserAppDataPath and SoftwarePath being initialized earlier; placed above
        /// them, it would pass null to Path.Combine and fail during type initialization.
        /// </summary>
        public static readonly string AnalyticsDataPath = Path.Combine(UserAppDataPath, SoftwarePath, "AnalyticsData");
        /// <summary>
        /// Likewise must follow AnalyticsDataPath, whose value it extends with the file name.
        /// </summary>
        public static readonly string ProcessedDevicesAnalyticsPath = Path.Combine(AnalyticsDataPath, "ProcessedDevices.json");
        /// <summary>
        /// Left as bare folder names; no root is joined to them here.
        /// </summary>
        public static readonly string PluginFolderPath = "Plugins";
        public static readonly string CommunicationFolderPath = "Communications";
        /// <summary>
        /// Each of these eight paths is ProgramDataPath plus AppDataPath plus a category folder
        /// ("Configurations", "Firmware" or "FirmwarePath") plus a device-family folder.
        /// </summary>
        public static readonly string ModbusDevicesConfigurationPath = Path.Combine(ProgramDataPath, AppDataPath, "Configurations", "ModbusConfigurations");
        public static readonly string JalmenexDevicesConfigurationPath = Path.Combine(ProgramDataPath, AppDataPath, "Configurations", "JalmenexConfigurations");
        public static readonly string AutoDetectionDevicesConfigurationPath = Path.Combine(ProgramDataPath, AppDataPath, "Configurations", "AutoDetectionConfigurations");
        public static readonly string HartDevicesConfigurationPath = Path.Combine(ProgramDataPath, AppDataPath, "Configurations", "HartConfigurations");
        public static readonly string JalmenexFirmwareFilesPath = Path.Combine(ProgramDataPath, AppDataPath, "Firmware", "Jalmenex");
        public static readonly string AutoDetectionFirmwareFilesPath = Path.Combine(ProgramDataPath, AppDataPath, "Firmware", "AutoDetection");
        public static readonly string JalmenexFirmwareLocalConfigsPath = Path.Combine(ProgramDataPath, AppDataPath, "FirmwarePath", "Jalmenex");
        public static readonly string AutoDetectionFirmwareLocalConfigsPath = Path.Combine(ProgramDataPath, AppDataPath, "FirmwarePath", "AutoDetection");
        /// <summary>
        /// The firmware package feed: a NuGet server's address or a folder of packages (a user setting).
        /// </summary>
        public static string FirmwarePackageRepositoryAddress => Properties.Settings.Default.FirmwarePackageRepositoryAddress;
        public static readonly string AdjustmentAppDataPath = @"Jalmenex\CalibrationUtility";

        public static string AdjustmentToolName
        {
            get
            {
                // A relative path, including a subfolder, to the executable; no root is joined
                // here.
                return @"CalibrationTool\CalibrationUtilityTool.exe";
            }
        }
        public static string AdjustmentToolParameterFilePath
        {
            get
            {
                // Calibration tool files live under ProgramDataPath plus AdjustmentAppDataPath, a
                // tree separate from the configurator's AppDataPath.
                return Path.Combine(ProgramDataPath, AdjustmentAppDataPath, "AppParameters");
            }
        }
        /// <summary>
        /// Rules matching calibrated devices to their plug-ins, read when no other file is given.
        /// </summary>
        public static string DefaultCalibrationDeviceMatchingFile
        {
            get
            {
                return Path.Combine(ProgramDataPath, AdjustmentAppDataPath, "DeviceMatching.xml");
            }
        }

        /// <summary>
        /// How far, in percent of its default, a calculated slope K may lie and still pass.
        /// </summary>
        public static double CoefficientRangePercentMm => 10;

        /// <summary>
        /// Identity lines that open the calibration tool's files.
        /// </summary>
        public static class CalibConfig
        {
            public static readonly string MapId = "CalibrationDeviceMap";
            public static readonly string CaseId = "CalibrationCase";
        }
    }
}
