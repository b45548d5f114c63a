using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Adjustment.CommonCommunication.Communications;
using Adjustment.CommonCommunication.Factories;
using Calibration.DeviceMap;
using CalibrationUtilityTool.CommonObject;
using CalibrationUtilityTool.Interaction;
using CommonMxCommunication;
using CommonMxCommunication.Communications;
using FenleLix.Localization.Properties;
using Jalmenex.Common.Tools.Serialization;
using MxCommunicationRS.Communications;
using MxCommunicationTcp;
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
        /// named after it, the name its cases are kept under. An Mx device is read with the
        /// password the configurer passes and the device maps of the map folder.
        /// </summary>
        public static async Task<Device> ConnectAsync(AdjustmentParametersInfo info, string password = "", string mapFolder = null)
        {
            // The configurer hands over the devices whose communication offers calibration, the Mx
            // devices (their protocol name is the Mx one); they are read with their containers.
            if (info.ProtocolName == Resources.MxProtocol)
                return await ConnectMxAsync(info.Communication, password, mapFolder);

            var device = DeviceFactory.CreateDevice(Convert(info.Communication), info.ProtocolName);
            await device.DeviceCommunication.CheckIsOnline();
            var name = (device.DeviceCommunication as DeviceModbusCommunication)?.Dev;
            return new Device(device.DeviceCommunication, device.ParameterConvertor, name ?? string.Empty);
        }

        /// <summary>
        /// Reads the Mx device's tree as the Mx core does; the containers of the device that the
        /// device maps name (a container's map is kept under its id, as its cases) become its
        /// calibration containers.
        /// </summary>
        private static async Task<Device> ConnectMxAsync(ICommunicationSettings data, string password, string mapFolder)
        {
            var tcp = data as TcpCommunicationSettings;
            var serial = data as SerialCommunicationSettings;
            var mx = tcp != null
                ? (MxDeviceCommunication) new MxTcpDeviceCommunication(tcp.IpAddress, tcp.IpPort)
                : new MxRsDeviceCommunication(serial.Address, serial.BaudRate, serial.Parity, serial.DataBits, serial.StopBits, serial.Port);
            var maps = new DeviceMapSerializer(MapContainers(mapFolder, mx.ProtocolName), null, null);
            try
            {
                await new DeviceModbusConnection(await mx.GetModbusMaster(), mx.ModbusAddress, new DeviceCommunicationExtension(maps))
                    .ReadConfigurationAsync(mx, password, CancellationToken.None);
            }
            finally
            {
                mx.ReleaseModbusMaster();
            }

            return new Device(mx, new CommonMxCommunication.Factories.CustomParameterFactory(), mx.Dev);
        }

        private static List<int> MapContainers(string mapFolder, string protocolName)
        {
            return CalibratorViewModel.ReadMaps(mapFolder ?? string.Empty)
                .Select(map => map.Key)
                .Where(metadata => metadata.ProtocolType == protocolName && metadata.Dev.StartsWith("0x"))
                .Select(metadata => System.Convert.ToInt32(metadata.Dev, 16)).ToList();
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
