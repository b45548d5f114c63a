using CommonMxCommunication.Helpers;
using Configurer.CommonObjects.ConfigurationClasses;
using Configurer.CommonObjects.Interfaces;

namespace CommonFileConfigurationCommunication.Helpers
{
    /// <summary>
    /// Jalmenex parameters are matched by the additional id of their description, else by their
    /// communication id.
    /// </summary>
    public class JalmenexDevicePasteHelper : DevicePasteHelper
    {
        public JalmenexDevicePasteHelper(Clipboard clipboard) : base(clipboard)
        {
        }

        protected override IClipboardItem FindCopy(Parameter parameter)
        {
            var additionalId = parameter.GetAdditionalId();
            return additionalId != null ? Clipboard.GetClipboardItemByAdditionalId(additionalId) : base.FindCopy(parameter);
        }
    }

    /// <summary>
    /// Modbus parameters are matched by their register (communication id).
    /// </summary>
    public class ModbusDevicePasteHelper : DevicePasteHelper
    {
        public ModbusDevicePasteHelper(Clipboard clipboard) : base(clipboard)
        {
        }
    }

    /// <summary>
    /// HART parameters are matched by their communication id.
    /// </summary>
    public class HartDevicePasteHelper : DevicePasteHelper
    {
        public HartDevicePasteHelper(Clipboard clipboard) : base(clipboard)
        {
        }
    }
}
