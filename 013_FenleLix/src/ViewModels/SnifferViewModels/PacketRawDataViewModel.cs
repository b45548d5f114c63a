/*
 * Shows a packet's bytes as hex text in a bound RawData property, with Clear and null input both
 * leaving it empty.
 */
using System;
using DevExpress.Mvvm.DataAnnotations;
using DevExpress.Mvvm.POCO;
using FenleLix.Localization.Properties;

namespace FenleLix.ViewModels.SnifferViewModels
{
    [POCOViewModel]
    public class PacketRawDataViewModel
    {
        public virtual string HeaderTxt => Resources.Sniffer_RawDataTxt;

        public virtual string RawData { get; set; }

        public static PacketRawDataViewModel Create()
        {
            return ViewModelSource.Create(() => new PacketRawDataViewModel());
        }

        public void SetRawData(byte[] rawData)
        {
            if (rawData != null)
            {
                // BitConverter gives upper-case pairs joined by dashes, so bytes 0x01, 0x0A become
                // "01-0A" and then "01 0A".
                RawData = BitConverter.ToString(rawData).Replace("-", " ");
            }
            else
            {
                RawData = string.Empty;
            }
        }

        public void Clear()
        {
            RawData = string.Empty;
        }
    }
}
