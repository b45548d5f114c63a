/*
 * Builds the rows of the calibration grid from the device map and the channel content of the
 * parent MainViewModel. Each row gets direction, parameter, sensor and check-point cells, and each
 * cell holds the row as its ParentViewModel. Rows and the check-point and sensor cells are made
 * through ViewModelSource.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Calibration.Configuration.TreeNodes;
using CalibrationCaseToolMx210.Properties;
using CalibrationCaseToolMx210.ViewModels.Additional.CalibrationGrid;
using DevExpress.Mvvm.POCO;

namespace CalibrationCaseToolMx210.ViewModels
{
    public partial class CalibrationViewModel
    {
        /// <summary>
        /// One row per direction and parameter group of the map, with the group's sensors as the
        /// range choices and as many check points as the map's largest device has (points past the
        /// row's own device count stay empty). A row shows while its parameter is checked.
        /// </summary>
        private ObservableCollection<CGridRowViewModel> GetRows()
        {
            // Throws InvalidCastException if the parent is not a MainViewModel.
            var owner = (MainViewModel) ParentViewModel;
            // Max throws on a map with no devices; with devices of 3 and 5 points, every row gets
            // 5 point cells.
            var pointCount = _map.Devices.Max(d => d.CheckPoints);
            var rows = new ObservableCollection<CGridRowViewModel>();
            foreach (var device in _map.Devices)
            {
                // Throws if the direction text is not a TypeDirectionIO member name.
                var direction = (TypeDirectionIO) Enum.Parse(typeof(TypeDirectionIO), device.Direction);
                foreach (var group in device.ParameterGroups)
                {
                    // The first device with this direction and group makes the row; later ones are
                    // skipped, so their check point counts are never used for it.
                    if (rows.Any(r => r.Direction.Id == device.Direction && r.Parameter.Id == group.Name))
                    {
                        continue;
                    }

                    // Throws if the channel content has no entry for the direction or no parameter
                    // with the group's name.
                    var parameter = owner.ChannelContent.Channels[device.Direction].Parameters.First(p => p.Id == group.Name);
                    var row = ViewModelSource.Create(() => new CGridRowViewModel());
                    row.ShowInUi = group.Ui;
                    row.IsVisible = parameter.Checked;
                    row.Direction = new CGridDirectionCellViewModel
                    {
                        Id = device.Direction,
                        Name = direction == TypeDirectionIO.Input ? Resources.InputTxt : Resources.OutputTxt,
                        Number = device.Number,
                        ParentViewModel = row
                    };
                    row.Parameter = new CGridParameterCellViewModel {Id = group.Name, Name = parameter.Name, Type = parameter.Type, ParentViewModel = row};
                    row.SensorType = ViewModelSource.Create(() => new CGridSensorCellViewModel());
                    row.SensorType.ParentViewModel = row;
                    row.SensorType.Items = group.Sensors.Select(s => new SensorParameterViewModel
                    {
                        Id = s.Id,
                        Name = s.ToString(),
                        Unit = s.GetUnit(),
                        OrigUnit = s.Unit,
                        MinValue = s.MinValue,
                        MaxValue = s.MaxValue,
                        ParentViewModel = row
                    }).ToList();
                    row.CheckPoints = Enumerable.Range(0, pointCount).Select(i =>
                    {
                        var point = ViewModelSource.Create(() => new CGridValueColumnViewModel());
                        point.Number = i + 1;
                        // With pointCount 5 and a device of 3 points, cells 4 and 5 are empty.
                        point.IsEmpty = i >= device.CheckPoints;
                        point.ParentViewModel = row;
                        return point;
                    }).ToList();
                    rows.Add(row);
                }
            }

            return rows;
        }
    }
}
