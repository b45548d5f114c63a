using CommonFileConfigurationCommunication.Communications;
using FenleLix.Localization.Properties;
using FenleLix.ViewModels;

namespace FenleLix.FirmwareAutoUpdateModels
{
    /// <summary>
    /// Builds the one-line device label used in the firmware update lists.
    /// </summary>
    public static class DeviceInfoHelper
    {
        public static string GetInfo(DeviceViewModel deviceViewModel)
        {
            // Jalmenex communication devices show their reported version. Other devices show
            // AdditionalInfo, or just the name when it is empty.
            if (deviceViewModel.Device.DeviceCommunication is DeviceJalmenexCommunication)
                return deviceViewModel.Name + ", " + Resources.VersionTxt + ": " + deviceViewModel.Device.DeviceCommunication.Version;

            return string.IsNullOrEmpty(deviceViewModel.AdditionalInfo)
                ? deviceViewModel.Name
                : deviceViewModel.Name + ", " + deviceViewModel.AdditionalInfo;
        }
    }
}
