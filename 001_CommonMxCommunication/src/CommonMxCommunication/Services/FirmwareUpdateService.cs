/*
 * Sends a firmware image, taken from a chosen file or from the downloaded firmware list, to an Mx
 * device over Modbus. UpdateFirmware reads the whole file and takes the Modbus master from
 * Communication. It writes the image part by part into the transfer window, reporting percent
 * progress, then writes the total length to the commit registers. The master is released whether
 * the transfer ends or fails. The file and content objects are built on first use and kept, so a
 * path or selection set on them carries over to later calls.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using CommonMxCommunication.Communications;
using Configurer.CommonObjects.Firmware;
using Configurer.CommonObjects.Services;
using Configurer.CommonObjects.Services.FirmwareServices;
using FenleLix.Localization.Properties;

namespace CommonMxCommunication.Services
{
    /// <summary>
    /// Writes a firmware file (*.fw) to an Mx device over Modbus through a transfer window of holding
    /// registers: 0xD000-0xD001 the offset of a part (low word first), 0xD002 its length in bytes,
    /// 0xD003 on the part (up to 240 bytes, two a register, low byte first); writing the image's
    /// length to 0xD080-0xD081 ends the transfer, and the device takes the firmware and restarts.
    /// </summary>
    [DataContract]
    public class FirmwareUpdateService : IFirmwareUpdateService, ICommunicationRequiredService
    {
        private IFirmwareFileUpdate _fileFirmwareUpdate;
        private IFirmwareContentUpdate _contentFirmwareUpdate;

        public const ushort WindowRegister = 0xD000;
        public const ushort CommitRegister = 0xD080;
        public const int PartLength = 240;

        public FirmwareUpdateService(MxDeviceCommunication communication)
        {
            Communication = communication;
        }

        public string Name => nameof(FirmwareUpdateService);

        [DataMember]
        public MxDeviceCommunication Communication { get; set; }

        public string UpdateInfoMessage => Resources.FirmwareAutoUpdate_StartUpdatingTxt;

        public string UpdateFinalMessage { get; set; }

        public IEnumerable<AdditionalUpdateServiceCommand> AdditionalCommands => Enumerable.Empty<AdditionalUpdateServiceCommand>();

        public IFirmwareFileUpdate FileFirmwareUpdate => _fileFirmwareUpdate ?? (_fileFirmwareUpdate = new FirmwareFileUpdate());

        /// <summary>The firmware downloaded for this device, by version, as the firmware folder holds it now.</summary>
        public IFirmwareContentUpdate ContentFirmwareUpdate
        {
            get
            {
                // The content object is kept, so each read only adds downloaded versions whose key
                // is not in the dictionary yet; entries already present are never replaced.
                var content = _contentFirmwareUpdate ?? (_contentFirmwareUpdate = new FirmwareContentUpdateLocal(null));
                foreach (var version in FirmwareAutoUpdateService.Downloaded(Communication.Dev).GroupBy(package => package.Version.ToString()))
                    if (!content.FirmwaresDict.ContainsKey(version.Key))
                        content.FirmwaresDict[version.Key] = version
                            .Select(package => (IFirmwareContent) new FirmwareContentFile(package.Title ?? package.Id, package.PackagePath, true)).ToList();
                return content;
            }
        }

        public bool IsUpdateProgressReportable => true;

        /// <summary>The firmware chosen from the content if any, else the file.</summary>
        public Task<bool> UpdateFirmware(IProgress<int> progress = null)
        {
            return UpdateFirmware(ContentFirmwareUpdate.SelectedFirmware != null ? UpdateType.BySelection : UpdateType.FromFile, progress);
        }

        public async Task<bool> UpdateFirmware(UpdateType updateType, IProgress<int> progress = null)
        {
            // If the selected firmware is not a FirmwareContentFile, the path is null and the
            // update returns false without touching the device.
            var path = updateType == UpdateType.FromFile ? FileFirmwareUpdate.FilePath : (ContentFirmwareUpdate.SelectedFirmware as FirmwareContentFile)?.Path;
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
                return false;

            var image = File.ReadAllBytes(path);
            var master = await Communication.GetModbusMaster();
            try
            {
                for (var offset = 0; offset < image.Length; offset += PartLength)
                {
                    // Every part is 240 bytes except possibly the last: a 1000-byte image gives
                    // four full parts and a fifth of 40 bytes at offset 960.
                    var part = image.Skip(offset).Take(PartLength).ToArray();
                    // For the part at offset 480 the header registers are 480, 0 and 240; the
                    // second register holds the offset's high word.
                    var registers = new List<ushort> {(ushort) offset, (ushort) (offset >> 16), (ushort) part.Length};
                    for (var i = 0; i < part.Length; i += 2)
                        registers.Add((ushort) (part[i] | (i + 1 < part.Length ? part[i + 1] << 8 : 0)));
                    await master.WriteMultipleRegistersAsync(Communication.ModbusAddress, WindowRegister, registers.ToArray());
                    // For a 1000-byte image the part at offset 240 reports (240 + 240) * 100 /
                    // 1000 = 48, and the last part reports exactly 100.
                    progress?.Report((offset + part.Length) * 100 / image.Length);
                }

                // An empty image skips the loop, reports no progress and commits a length of 0.
                await master.WriteMultipleRegistersAsync(Communication.ModbusAddress, CommitRegister,
                    new[] {(ushort) image.Length, (ushort) (image.Length >> 16)});
                return true;
            }
            finally
            {
                // Runs after a failed write too, so the master is handed back to Communication.
                Communication.ReleaseModbusMaster();
            }
        }

        private class FirmwareFileUpdate : IFirmwareFileUpdate
        {
            public string FileFormatFilter => "Firmware (*.fw)|*.fw";

            public IReadOnlyList<string> AllowedFileFormats { get; } = new[] {".fw"};

            public string FilePath { get; set; }
        }
    }
}
