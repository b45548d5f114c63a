using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using CommonFileConfigurationCommunication.Communications.Loaders;
using Configurer.CommonObjects.Firmware;
using Configurer.CommonObjects.Services;
using Configurer.CommonObjects.Services.FirmwareServices;
using FenleLix.Localization.Properties;

namespace CommonFileConfigurationCommunication.Services.Firmware
{
    /// <summary>
    /// Firmware update of a file-configuration device whose file names a local-update firmware
    /// service (the PR200 loader for Jalmenex devices): the chosen firmware file is handed to the
    /// device's firmware loader, which writes it and reports progress.
    /// </summary>
    [DataContract(IsReference = true)]
    public class FirmwareLocalUpdateService : IFirmwareUpdateService
    {
        [DataMember]
        private readonly IFirmwareLoader _loader;
        private IFirmwareFileUpdate _fileFirmwareUpdate;
        private IFirmwareContentUpdate _contentFirmwareUpdate;

        public FirmwareLocalUpdateService(IFirmwareLoader loader, string firmwareCategory)
        {
            _loader = loader;
            _contentFirmwareUpdate = new FirmwareContentUpdateLocal(null) {FirmwareCategory = firmwareCategory};
        }

        public string Name => nameof(FirmwareLocalUpdateService);

        public string UpdateInfoMessage => Resources.FirmwareAutoUpdate_StartUpdatingTxt;

        public string UpdateFinalMessage { get; set; }

        public IEnumerable<AdditionalUpdateServiceCommand> AdditionalCommands => Enumerable.Empty<AdditionalUpdateServiceCommand>();

        public IFirmwareFileUpdate FileFirmwareUpdate => _fileFirmwareUpdate ?? (_fileFirmwareUpdate = new FirmwareFileUpdate());

        public IFirmwareContentUpdate ContentFirmwareUpdate => _contentFirmwareUpdate ?? (_contentFirmwareUpdate = new FirmwareContentUpdateLocal(null));

        public bool IsUpdateProgressReportable => true;

        /// <summary>The firmware chosen from the content if any, else the file.</summary>
        public Task<bool> UpdateFirmware(IProgress<int> progress = null)
        {
            return UpdateFirmware(ContentFirmwareUpdate.SelectedFirmware != null ? UpdateType.BySelection : UpdateType.FromFile, progress);
        }

        public async Task<bool> UpdateFirmware(UpdateType updateType, IProgress<int> progress = null)
        {
            var path = updateType == UpdateType.FromFile ? FileFirmwareUpdate.FilePath : (ContentFirmwareUpdate.SelectedFirmware as FirmwareContentFile)?.Path;
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
                return false;
            return await _loader.UpdateFirmware(path, progress);
        }

        private class FirmwareFileUpdate : IFirmwareFileUpdate
        {
            public string FileFormatFilter => "Firmware loader (*.exe)|*.exe";

            public IReadOnlyList<string> AllowedFileFormats { get; } = new[] {".exe"};

            public string FilePath { get; set; }
        }
    }
}
