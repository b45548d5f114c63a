/*
 * Builds a protocol description text for a sniffed Modbus frame by handing the message type and
 * frame to SnifferDescriptionGetter. ParseDescription only returns the text, while ShowDescription
 * puts it in the bound Description property, which Clear resets.
 */
using DevExpress.Mvvm.DataAnnotations;
using DevExpress.Mvvm.POCO;
using Adjustment.ModbusConfigurations.Frames;
using Adjustment.ModbusConfigurations.Interfaces;
using FenleLix.Localization.Properties;
using FenleLix.GatewayModel;

namespace FenleLix.ViewModels.SnifferViewModels
{
    [POCOViewModel]
    public class DescriptionViewModel
    {
        private string _description;

        public string HeaderTxt => Resources.Sniffer_ProtocolTxt + ":";

        /// <summary>
        /// Virtual so the proxy built by Create can raise change notifications whenever
        /// ShowDescription or Clear assigns it.
        /// </summary>
        public virtual string Description { get; set; }

        public static DescriptionViewModel Create()
        {
            return ViewModelSource.Create(() => new DescriptionViewModel());
        }

        /// <summary>
        /// Stores the result only in the private field and leaves Description untouched, so the
        /// view does not change.
        /// </summary>
        public string ParseDescription(MessageType messageType, IModbusFrame modbusFrame)
        {
            _description = string.Empty;
            _description = SnifferDescriptionGetter.GetDescription(messageType, modbusFrame);
            return _description;
        }

        public void ShowDescription(MessageType messageType, IModbusFrame modbusFrame)
        {
            Description = string.Empty;
            Description = SnifferDescriptionGetter.GetDescription(messageType, modbusFrame);
        }

        public string GetDetailedDescription()
        {
            return Description;
        }

        public void Clear()
        {
            Description = string.Empty;
        }
    }
}
