using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition.Primitives;
using System.IO;
using System.Linq;
using Calibration.Configuration;
using Calibration.DeviceMap;
using CalibrationUtilityTool.CommonObject;
using CalibrationUtilityTool.CommonObject.CalibrationCases;
using CalibrationUtilityTool.ViewModels.CalibrationSelectionViewModels;
using CalibrationUtilityTool.ViewModels.Properties;
using CalibrationCaseCommon.Cases;
using CalibrationCaseCommon.Logging;
using DevExpress.Mvvm.DataAnnotations;
using DevExpress.Mvvm.POCO;

namespace CalibrationUtilityTool.ViewModels
{
    /// <summary>
    /// The calibration tool's main view model: the connected device, the cases that fit it (read
    /// from the case folder), the case chosen, and the case-editor plug-ins found by MEF.
    /// </summary>
    [POCOViewModel]
    public class CalibratorViewModel : ILoadCases
    {
        private readonly string _caseFolder;
        private readonly string _mapFolder;
        private readonly IConfigurationCaseProvider _caseProvider = new ConfigurationCaseProviderJSON();
        private readonly List<string> _caseFiles = new List<string>();

        /// <param name="caseTools">where the case-editor plug-ins are found: the start hands in the
        /// plug-in folder's DirectoryCatalog</param>
        public CalibratorViewModel(Device device, string caseFolder, string mapFolder, ComposablePartCatalog caseTools)
        {
            Device = device;
            _caseFolder = caseFolder;
            _mapFolder = mapFolder;

            var container = new CompositionContainer(caseTools);
            CaseTools = container.GetExports<ICalibrationCaseToolModule, IDictionary<string, object>>()
                .Select(e => e.Value).ToList().AsReadOnly();

            Selection = FactoryCalibrationSelectionViewModel.GetInstance(this, device);
            ((INotifyPropertyChanged) Selection).PropertyChanged += (sender, args) =>
            {
                if (args.PropertyName == nameof(BaseCalibrationSelectionViewModel.CaseSelected))
                {
                    OnCaseChosen();
                }
            };
        }

        public Device Device { get; }

        public virtual bool UIDisabled { get; set; }

        public BaseCalibrationSelectionViewModel Selection { get; }

        public ReadOnlyCollection<ICalibrationCaseToolModule> CaseTools { get; }

        public ReadOnlyCollection<IConfigurationCaseHeader> LoadCases(CalibrationEntity entity)
        {
            _caseFiles.Clear();
            var headers = new List<IConfigurationCaseHeader>();
            foreach (var file in Directory.Exists(_caseFolder) ? Directory.GetFiles(_caseFolder).OrderBy(f => f) : Enumerable.Empty<string>())
            {
                var lines = File.ReadLines(file).Take(3).ToList();
                if (lines.Count < 3 || lines[0] != Jalmenex.Configuration.Default.CalibConfig.CaseId)
                {
                    continue;
                }

                var metadata = _caseProvider.ReadMetaData(lines);
                if (metadata.Dev == entity.Identity && metadata.ProtocolType == entity.ProtocolName)
                {
                    headers.Add(new CaseHeader(_caseFiles.Count, metadata.Name));
                    _caseFiles.Add(file);
                }
            }

            return headers.AsReadOnly();
        }

        /// <summary>
        /// The case chosen in the selection, read from its file; null with no choice.
        /// </summary>
        public ConfigurationCase SelectedCase =>
            Selection.CaseSelected is int id ? _caseProvider.ReadConfiguration(_caseFiles[id]) : null;

        /// <summary>
        /// The device map of the chosen case's device and protocol from the map folder; null when
        /// the folder has none.
        /// </summary>
        public ConfigurationMap LoadMap()
        {
            var provider = new ConfigurationMapProviderJSON();
            var entity = Selection.CalibrationEntity;
            foreach (var map in ReadMaps(_mapFolder))
            {
                if (map.Key.Dev == entity.Identity && map.Key.ProtocolType == entity.ProtocolName)
                {
                    var configuration = provider.ReadConfiguration(map.Value);
                    configuration.Dev = map.Key.Dev;
                    configuration.ProtocolType = map.Key.ProtocolType;
                    return configuration;
                }
            }

            return null;
        }

        /// <summary>
        /// The device maps of the map folder, in file-name order: each map's metadata with its
        /// file's first three lines (files that are not maps are passed over).
        /// </summary>
        internal static IEnumerable<KeyValuePair<ConfigurationMapMetadata, List<string>>> ReadMaps(string mapFolder)
        {
            var provider = new ConfigurationMapProviderJSON();
            foreach (var file in Directory.Exists(mapFolder) ? Directory.GetFiles(mapFolder).OrderBy(f => f) : Enumerable.Empty<string>())
            {
                var lines = File.ReadLines(file).Take(3).ToList();
                if (lines.Count == 3 && lines[0] == provider.Identity)
                {
                    yield return new KeyValuePair<ConfigurationMapMetadata, List<string>>(provider.ReadMetaData(lines), lines);
                }
            }
        }

        /// <summary>
        /// The editor of the chosen case from a case plug-in, over the device's map.
        /// </summary>
        public ICalibrationCaseTool EditCase(ICalibrationCaseToolModule module)
        {
            return module.CreateCaseTool(this, SelectedCase, LoadMap());
        }

        /// <summary>
        /// Keeps an edited case in the file it was read from, under its metadata.
        /// </summary>
        public void SaveCase(ConfigurationCase config)
        {
            var file = _caseFiles[Selection.CaseSelected.Value];
            _caseProvider.WriteConfiguration(file, _caseProvider.ReadMetaData(file), config);
        }

        /// <summary>
        /// The runtime of the chosen case over the device, with a journal of its own.
        /// </summary>
        public CaseCalibrationViewModel Calibrate()
        {
            var config = SelectedCase;
            return ViewModelSource.Create(() => new CaseCalibrationViewModel(config, Device, new CaseLogger()));
        }

        private void OnCaseChosen()
        {
            var header = Selection.CaseItems?.FirstOrDefault(e => e.Id == Selection.CaseSelected);
            if (header == null)
            {
                return;
            }

            Settings.Default.LastSelectedCase = header.Name;
            Settings.Default.Save();
        }

        private class CaseHeader : IConfigurationCaseHeader
        {
            public CaseHeader(int id, string name)
            {
                Id = id;
                Name = name;
            }

            public int? Id { get; }

            public string Name { get; }
        }
    }
}
