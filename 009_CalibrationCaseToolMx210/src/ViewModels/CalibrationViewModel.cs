/*
 * Builds the calibration grid for a configuration case and turns the edited grid back into a
 * calibration service. The constructor creates the columns from the device map, gets the rows from
 * GetRows, then fills in check point values and sensor types saved in the configuration case.
 * Messenger messages about calibration parameters show or hide rows and raise GridRefresh.
 * GetCalibrationParameterService reads the rows back into one calibration device per direction,
 * skipping rows the user has hidden.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.Remoting.Messaging;
using Calibration.Configuration;
using Calibration.Configuration.Extensions;
using Calibration.Configuration.NodeParameters;
using Calibration.Configuration.Services;
using Calibration.Configuration.TreeNodes;
using Calibration.DeviceMap;
using Calibration.DeviceMap.DataTypes;
using Calibration.DeviceMap.Models;
using CalibrationCaseToolMx210.Properties;
using CalibrationCaseToolMx210.ViewModels.Additional;
using CalibrationCaseToolMx210.ViewModels.Additional.CalibrationGrid;
using DevExpress.Mvvm;
using DevExpress.Mvvm.DataAnnotations;
using DevExpress.Mvvm.POCO;
using Parameter = Calibration.Configuration.TreeNodes.Parameter;

namespace CalibrationCaseToolMx210.ViewModels
{
    [POCOViewModel]
    public partial class CalibrationViewModel : ISupportParentViewModel
    {
        public object ParentViewModel { get; set; }

        /// <summary>
        /// Rows.All returns true when there are no rows, so an empty grid counts as valid.
        /// </summary>
        public virtual bool IsValid => Rows.All(r => r.IsValid);

        public int CheckPointCount { get; protected set; }

        public ObservableCollection<CGridColumnViewModel> Columns { get; }
        
        public ObservableCollection<CGridRowViewModel> Rows { get; } 

        private readonly ConfigurationMap _map;
        
        /// <summary>
        /// As a virtual property on a POCO view model, Editing gets change notification from
        /// DevExpress; SetEditung only assigns it.
        /// </summary>
        public virtual bool Editing { get; set; }
       
        public CalibrationViewModel(MainViewModel owner, ConfigurationCase config, ConfigurationMap map)
        {
            Columns = new ObservableCollection<CGridColumnViewModel>();
            Rows = new ObservableCollection<CGridRowViewModel>();
            _map = map;

            // Подписка для обработки изменения видимости
            Messenger.Default.Register<СalibrationParameterViewModel>(this, OnMessageReceived);
 
            ParentViewModel = owner;
            Columns = GetColumns();
            Rows = GetRows();
            
            // A row whose sensor type list has exactly one entry gets that entry preselected. A
            // value stored under the EQL parameter in the loop below replaces it.
            foreach (var i in Rows.Where(e => e.SensorType.Items.Count == 1))
                i.SensorType.SelectedId = i.SensorType.Items.First().Id;
          
            foreach (var r in Rows)
            {
                // Only the first CalibrationService in the case is used. If there is none, no
                // check point values are loaded, but sensor types are still restored.
                var service = config.Services.OfType<CalibrationService>().FirstOrDefault();
                
                // The match is by name across every device, so the first parameter with this id
                // wins whatever its direction.
                var parameter = service?.Devices.SelectMany(p => p.Parameters).FirstOrDefault(p => p.Configuration.Name == r.Parameter.Id);

                if (parameter != null)
                    foreach (var cp in parameter.CheckPoints)
                    {
                        // Saved points are matched to grid cells by Number, and saved points with
                        // no matching cell are dropped.
                        var checkPoint = r.CheckPoints.FirstOrDefault(p => p.Number == cp.Number);

                        // If cp.Value is a float, going through decimal turns 0.1f into 0.1
                        // instead of 0.100000001490116.
                        if (checkPoint != null)
                            checkPoint.Value = Convert.ToDouble(Convert.ToDecimal(cp.Value));
                    }

                var eqlStr = TypeRegister.EQL.ToString();

                // The sensor type is stored as the default value of a parameter named after EQL.
                // The right node is the one whose CatalogParameter ancestor has a calibration
                // parameter with this row's id. Nodes without such an ancestor give null and do
                // not match.
                var obj = config.Nodes.OfType<Parameter>().Where(e => e.Name == eqlStr).FirstOrDefault(e => e.GetParentNodeByType<CatalogParameter>(config.Nodes)?.CalibrationParameter.Configuration.Name == r.Parameter.Id);

                // Установить значение для combobox из системных параметров
                if (obj != null)
                    r.SensorType.SelectedId = Convert.ToInt32(obj.DefaultValue);
            }

            // Max throws InvalidOperationException if the map has no devices.
            CheckPointCount = _map.Devices.Max(d => d.CheckPoints);
        }

        private void OnMessageReceived(СalibrationParameterViewModel o)
        {
            // Скрываем строку (a parameter of the same name may stand in both directions: the
            // parameter's devices tell which row is its own)
            var row = Rows.FirstOrDefault(r => r.Parameter.Id == o.Id && o.NumberDevice.Contains(r.Direction.Number) && r.ShowInUi);

            if (row != null)
                row.IsVisible = o.Checked;

            // The event is raised even when no row matched.
            GridRefresh?.Invoke(this, new EventArgs());
        }

        public event EventHandler GridRefresh;
        
        public CalibrationService GetCalibrationParameterService()
        {
            // The ParentViewModel is read as a MainViewModel to get the input and output
            // strategies selected there.
            var owner = ParentViewModel as MainViewModel;

            var service = new CalibrationService
                {
                    Devices = new List<CalibrationDevice>()
                };

            foreach (var p in _map.Devices)
            {
                // Enum.Parse is case-sensitive and throws if the map's direction string is not a
                // TypeDirectionIO name.
                var dir = (TypeDirectionIO)Enum.Parse(typeof(TypeDirectionIO), p.Direction);

                // Only one device is made per direction, and the first map device of that
                // direction sets it. For example, map devices Input, Input, Output give two
                // CalibrationDevices.
                if (service.Devices.All(d => d.Direction != dir))
                    service.Devices.Add(new CalibrationDevice
                    {
                        Direction = dir,
                        CalibrationType = p.Direction == TypeDirectionIO.Input.ToString() ? owner.CaseContent.InputStrategies.SelectedStrategy?.Id : owner.CaseContent.OutputStrategies.SelectedStrategy?.Id
                    });
            }

            foreach (var dev in service.Devices)
            {
                // A row is exported when its Direction.Id equals the enum name and it is either
                // visible or not shown in the UI at all. If no sensor type is selected, Unit is
                // null.
                dev.Parameters.AddRange(
                    Rows.Where(r => r.Direction.Id == dev.Direction.ToString() && ((r.IsVisible && r.ShowInUi) || !r.ShowInUi)).Select(
                        e => new CalibrationParameter
                        {
                            Configuration = new ConfigurationCalibrationParameter
                            {
                                Name = e.Parameter.Id,
                                Title = e.Parameter.Name,
                                Unit = e.SensorType.SelectedItem?.OrigUnit,
                                Type = e.Parameter.Type
                            },
                            CheckPoints = e.CheckPoints.Select(cp => new CheckPoint(cp.Number, Convert.ToSingle(cp.Value))).ToList()
                        }));
            }
            
            return service;
        }
        
        private ObservableCollection<CGridColumnViewModel> GetColumns()
        {
            var point = new ObservableCollection<CGridColumnViewModel>
            {
                ViewModelSource.Create(() => new CGridColumnViewModel
                {
                    Settings = SettingsType.Label,
                    ReadOnly = true,
                    IsVisible = true,
                    MergingCell = true,
                    Header = Resources.CalibrationColumnDirectionTxt,
                    FieldBinding = $"RowData.Row.{nameof(CGridRowViewModel.Direction)}",
                }),
                ViewModelSource.Create(() => new CGridColumnViewModel
                {
                    Settings = SettingsType.Label,
                    ReadOnly = true,
                    IsVisible = true,
                    Header = Resources.CalibrationColumnParameterTxt,
                    FieldBinding = $"RowData.Row.{nameof(CGridRowViewModel.Parameter)}",
                }),
                ViewModelSource.Create(() => new CGridColumnViewModel
                {
                    Settings = SettingsType.Combobox,
                    IsVisible = true,
                    Header = Resources.CalibrationColumnRangeTxt,
                    FieldBinding = $"RowData.Row.{nameof(CGridRowViewModel.SensorType)}"
                })
            };

            // One edit column is added per check point, up to the highest count among devices. If
            // that count is 3, the headers are formatted with 1, 2 and 3, and they bind to
            // CheckPoints[0] through CheckPoints[2]. Together with the three fixed columns, that
            // makes six columns.
            for (var i = 0; i < _map.Devices.Max(d => d.CheckPoints); i++)
                point.Add(ViewModelSource.Create(() => new CGridColumnViewModel
                {
                    Settings = SettingsType.Edit,
                    IsVisible = true,
                    Header = string.Format(Resources.CalibrationColumnPointsTxt, (i + 1)),
                    FieldBinding = $"RowData.Row.{nameof(CGridRowViewModel.CheckPoints)}[{i}]",
                }));
          
            return point;
        }

        /// <summary>
        /// Установить значение Editing
        /// </summary>
        public void SetEditung(bool editing)
        {
            Editing = editing;
        }
    }
}
