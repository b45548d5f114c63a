namespace CommonFileConfigurationCommunication.Services.Firmware
{
    /// <summary>
    /// Firmware file on this computer, as for Mx devices.
    /// </summary>
    public class FirmwareContentFile : CommonMxCommunication.Services.FirmwareContentFile
    {
        public FirmwareContentFile(string title, string path, bool isChecked) : base(title, path, isChecked)
        {
        }
    }
}
