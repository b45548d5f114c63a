using Configurer.CommonObjects.ConfigurationClasses;
using Configurer.CommonObjects.Interfaces;
using Configurer.CommonObjects.ProjectClasses;

namespace CommonMxCommunication.Helpers
{
    /// <summary>
    /// Pastes copied parameters into a device: each parameter takes the value of the copied
    /// parameter that has its communication id, where the two may be pasted into each other.
    /// </summary>
    public class DevicePasteHelper : IDevicePasteHelper
    {
        protected Clipboard Clipboard { get; }

        public DevicePasteHelper(Clipboard clipboard)
        {
            Clipboard = clipboard;
        }

        public bool PasteFromClipboard(Device device, bool wasPasted)
        {
            var pasted = false;
            foreach (var parameter in device.AllDeviceParameters)
            {
                if (FindCopy(parameter) is Parameter copy && parameter.IsPasteAvailable(copy))
                {
                    parameter.Value = copy.GetValue();
                    pasted = true;
                }
            }

            return wasPasted || pasted;
        }

        protected virtual IClipboardItem FindCopy(Parameter parameter)
        {
            return Clipboard.GetClipboardItemById(parameter.GetCommunicationId());
        }
    }
}
