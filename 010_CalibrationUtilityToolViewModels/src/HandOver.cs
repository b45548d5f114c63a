using System.IO;
using System.Threading.Tasks;
using Adjustment.CommonCommunication.Communications;
using Adjustment.CommonCommunication.Factories;
using CalibrationUtilityTool.CommonObject;
using CalibrationUtilityTool.Interaction;
using Jalmenex.Common.Tools.Serialization;
using Settings = Configurer.CommonObjects.CommunicationClasses;

namespace CalibrationUtilityTool.ViewModels
{
    /// <summary>
    /// Reads the hand-over file the configurer writes and connects the device it names.
    /// </summary>
    public static class HandOver
    {
        public static AdjustmentParametersInfo Read(string filePath)
        {
            return (AdjustmentParametersInfo) Serialization.DeserializeJson(File.ReadAllText(filePath),
                typeof(AdjustmentParametersInfo), AdjustmentParametersInfo.KnownType);
        }

        /// <summary>
        /// Connects through the device factory; once the device has answered, the tool's device is
        /// named after it, the name its cases are kept under.
        /// </summary>
        public static async Task<Device> ConnectAsync(AdjustmentParametersInfo info)
        {
            var device = DeviceFactory.CreateDevice(Convert(info.Communication), info.ProtocolName);
            await device.DeviceCommunication.CheckIsOnline();
            var name = (device.DeviceCommunication as DeviceModbusCommunication)?.Dev;
            return new Device(device.DeviceCommunication, device.ParameterConvertor, name ?? string.Empty);
        }

        private static Settings.ICommunicationSettings Convert(ICommunicationSettings data)
        {
            if (data is SerialCommunicationSettings serial)
                return new Settings.SerialCommunicationSettings
                {
                    Title = serial.Title,
                    Address = serial.Address,
                    BaudRate = serial.BaudRate,
                    Parity = serial.Parity,
                    Port = serial.Port,
                    DataBits = serial.DataBits,
                    StopBits = serial.StopBits
                };

            if (data is TcpCommunicationSettings tcp)
                return new Settings.TcpCommunicationSettings {IpAddress = tcp.IpAddress, IpPort = tcp.IpPort};

            return null;
        }
    }
}
