/*
 * View models for choosing, for each I/O direction, a calibration strategy and the parameters to
 * calibrate. Each one reads the devices of its direction from the device map, builds its options
 * from them and preselects values from the current configuration. A direction with no devices
 * counts as valid. Parameter check changes cascade from a channel to its parameters and go out
 * through the default messenger.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Collections.ObjectModel;
using DevExpress.Mvvm;
using DevExpress.Mvvm.DataAnnotations;
using DevExpress.Mvvm.Native;
using DevExpress.Mvvm.POCO;
using Calibration.Configuration;
using Calibration.Configuration.Extensions;
using Calibration.Configuration.TreeNodes;
using Calibration.DeviceMap;
using Calibration.DeviceMap.Models;
using CalibrationCaseToolMx210.Properties;
using CalibrationUtilityTool.CommonObject;
using CommonMxCommunication.ExtensionMethods;

namespace CalibrationCaseToolMx210.ViewModels.Additional
{
    [POCOViewModel]
    public class DirectionCaseViewModel : IDataErrorInfo
    {
        protected string[] ValidatedProperties;

        public virtual bool Editing { get; set; }
        public DirectionCaseViewModel(ConfigurationCase config, ConfigurationMap map, TypeDirectionIO direction)
        {
            // Devices are matched by their Direction string against the enum name. Distinct merges
            // strategy ids listed by several devices into one option.
            Strategies = new ObservableCollection<СalibrationStrategyViewModel>(
                    map.Devices.Where(e => e.Direction == direction.ToString())
                        .SelectMany(e => e.Strategies)
                        .Distinct()
                        .Select(s => new СalibrationStrategyViewModel { Id = s }));

            Strategies.ForEach(s => s.Name = ResourceHelper.GetResourceLookup(typeof(Resources),s.Id));
            // With no device of this direction the case is hidden, and IsValid then passes
            // regardless of selection.
            IsVisible = map.Devices.Any(e => e.Direction == direction.ToString());
            // The first CatalogDevice of this direction supplies the saved calibration type; if
            // there is none, strategy is null.
            var strategy = config.Nodes.OfType<CatalogDevice>().FirstOrDefault(e => e.CalibrationDevice.Direction == direction)?.CalibrationDevice.CalibrationType;
            // The saved type is kept only if it is among the offered strategies; otherwise
            // SelectedId stays null and validation reports an error.
            SelectedId = Strategies.FirstOrDefault(e => e.Id == strategy)?.Id;

            ValidatedProperties = new[] { "SelectedId" };
        }

        public bool IsVisible { get; }

        public ObservableCollection<СalibrationStrategyViewModel> Strategies { get; set; }

        public string SelectedId { get; set; }

        public СalibrationStrategyViewModel SelectedStrategy => Strategies.FirstOrDefault(e => e.Id == SelectedId);

        public string this[string columnName] => GetValidationError(columnName);

        public string Error => string.Empty;

        public virtual bool IsValid => !IsVisible || ValidatedProperties.All(property => GetValidationError(property) == null);

        private string GetValidationError(string propertyName)
        {
            if (ValidatedProperties == null || Array.IndexOf(ValidatedProperties, propertyName) < 0) return null;
            string str = null;
            if (propertyName == "SelectedId" && string.IsNullOrEmpty(SelectedId)) str = Resources.Error;
            return str;
        }
    }

    [POCOViewModel]
    public class DirectionChannelViewModel
    {
        public TypeDirectionIO Direction { get; }

        public virtual bool Editing { get; set; }

        public bool SubEditing => Editing && Checked;

        public DirectionChannelViewModel(ConfigurationCase config, ConfigurationMap map, TypeDirectionIO direction)
        {
            Direction = direction;
            Parameters = new List<СalibrationParameterViewModel>();

            // ChannelCount is overwritten for each device, so it ends with the value from the last
            // matching device.
            foreach (var device in map.Devices.Where(d => d.Direction == direction.ToString()))
            {
                ChannelCount = device.Channels;
                foreach (var pg in device.ParameterGroups)
                {
                    // Groups are merged by name across devices. For example, devices 1 and 2 that
                    // both list group P give one parameter with NumberDevice [1, 2].
                    if (!Parameters.Exists(e => e.Id == pg.Name))
                    {
                        // Created through ViewModelSource so its OnCheckedChanged runs. Type falls
                        // back to the group name, and Name falls back to a resource lookup with
                        // "&#10;" turned into a newline.
                        var prm = ViewModelSource.Create<СalibrationParameterViewModel>(() => new СalibrationParameterViewModel
                        {
                            Id = pg.Name,
                            Type = string.IsNullOrEmpty(pg.Type) ? pg.Name : pg.Type,
                            Name = string.IsNullOrEmpty(pg.Title) ? ResourceHelper.GetResourceLookup(typeof(Resources),pg.Name).Replace("&#10;", "\n") : pg.Title
                        });
                        prm.NumberDevice.Add(device.Number);
                        Parameters.Add(prm);
                    }
                    else
                        Parameters.Find(e => e.Id == pg.Name).NumberDevice.Add(device.Number);
                }
            }

            // Keeps the configured parameters whose parent CatalogDevice has this direction.
            var nodes = config.Nodes.OfType<CatalogParameter>().Where(e => e.GetParentNodeByType<CatalogDevice>(config.Nodes).CalibrationDevice.Direction == direction).ToList();
            // If the proxy runs OnCheckedChanged here, this checks every parameter, so the loop
            // below must come after it to set each parameter's own state.
            Checked = nodes.Any();
            foreach (var prm in Parameters)
            {
                // A parameter is checked when a configured parameter of this direction has a
                // configuration name equal to its Id.
                prm.Checked = nodes.Any(e => e.CalibrationParameter.Configuration.Name.Equals(prm.Id));
            }
        }

        public bool IsVisible => Parameters.Any();

        public List<СalibrationParameterViewModel> Parameters { get; set; }

        public virtual string CheckedTxt { get; set; }

        public virtual bool Checked { get; set; }
        /// <summary>
        /// Each parameter change also sends a messenger message. SubEditing is computed, so it
        /// needs an explicit notification.
        /// </summary>
        protected void OnCheckedChanged()
        {
            Parameters.ForEach(p => p.Checked = Checked);
            this.RaisePropertyChanged(e => e.SubEditing);
        }

        protected void OnEditingChanged()
        {
            this.RaisePropertyChanged(e => e.SubEditing);
        }

        public int ChannelCount { get; protected set; }

        /// <summary>
        /// Valid when hidden or when at least one parameter is checked.
        /// </summary>
        public virtual bool IsValid => !IsVisible || Parameters.Any(p => p.Checked);
    }

    [POCOViewModel]
    public class СalibrationParameterViewModel
    {
        public СalibrationParameterViewModel()
        {
            NumberDevice = new List<int>();
        }

        public string Id { get; set; }

        public string Name { get; set; }

        public string Type { get; set; }

        public IList<int> NumberDevice { get; set; }

        public virtual bool Checked { get; set; }

        /// <summary>
        /// Publishes the parameter itself on the default messenger to recipients registered for
        /// this type.
        /// </summary>
        protected void OnCheckedChanged()
        {
            Messenger.Default.Send(this);
        }
    }

    /// <summary>
    /// Plain id and name pair for a strategy option; it raises no change notifications.
    /// </summary>
    public class СalibrationStrategyViewModel
    {
        public string Id { get; set; }

        public string Name { get; set; }
    }
}
