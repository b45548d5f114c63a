/*
 * Builds the calibration grid for one tool, that is, one parameter name in one direction. The
 * constructor picks the case's CatalogParameter nodes whose name matches the tool and whose
 * nearest CatalogDevice ancestor has the tool's direction, and every later step works on that
 * list. CreateGrid must run first, since the column, row and instruction steps all use the Grid it
 * sets.
 */
using System.Collections.Generic;
using System.Linq;
using Calibration.Configuration;
using Calibration.Configuration.Extensions;
using Calibration.Configuration.TreeNodes;
using CalibrationCalculation;
using CalibrationCalculation.Factories;
using CalibrationCaseCommon.Builders;
using CalibrationCaseCommon.Extensions;
using CalibrationCaseCommon.Interface;
using CalibrationCaseCommon.Properties;
using CalibrationCaseCommon.ViewModels.GridViewModel;
using CalibrationCaseCommon.ViewModels.ToolbarGridViewModels;
using CalibrationUtilityTool.CommonObject;
using DevExpress.Mvvm.POCO;

namespace CalibrationCaseCommon.Cases
{
    /// <summary>
    /// The grid of one calibrated parameter: a row for each of its catalogs in the case, the
    /// catalog's nodes giving the signal, the coefficients and the presets (the sensor range).
    /// </summary>
    public class CaseGridBuilder : GridBuilder
    {
        /// <summary>
        /// Parameter nodes with these exact, case-sensitive names go to a row as value nodes; all
        /// other child parameters go in the first list.
        /// </summary>
        private static readonly string[] ValueNodes = {"Signal", "Incline", "Offset"};

        private readonly ConfigurationCase _config;
        private readonly ToolCalibrationCheckedViewModel _tool;
        private readonly Device _device;
        private readonly ICalibrationCaseUi _ui;
        /// <summary>
        /// The matching catalogs in case order; each becomes one grid row.
        /// </summary>
        private readonly List<CatalogParameter> _catalogs;

        public CaseGridBuilder(ConfigurationCase config, ToolCalibrationCheckedViewModel tool, Device device, ICalibrationCaseUi ui)
        {
            _config = config;
            _tool = tool;
            _device = device;
            _ui = ui;
            // Every CatalogParameter in the case needs CalibrationParameter and Configuration set,
            // or this query throws, and a found CatalogDevice needs CalibrationDevice set. A
            // catalog without a CatalogDevice ancestor is left out, because a null direction never
            // equals the tool's.
            _catalogs = config.Nodes.OfType<CatalogParameter>()
                .Where(c => c.CalibrationParameter.Configuration.Name == tool.CalibrationParameterName &&
                            c.GetParentNodeByType<CatalogDevice>(config.Nodes)?.CalibrationDevice.Direction == tool.Direction)
                .ToList();
        }

        /// <summary>
        /// The largest check point count among the catalogs, or 0 when there are none. Counts 2 and
        /// 3 give three columns, and a row with two points has no item behind the third column.
        /// </summary>
        private int PointCount => _catalogs.Select(c => c.CalibrationParameter.CheckPoints.Count).DefaultIfEmpty(0).Max();

        public override void CreateGrid()
        {
            // A new grid replaces any earlier one, so calling this again drops the columns and
            // rows added before.
            Grid = ViewModelSource.Create(() => new CaseGridViewModel());
            ((GridViewModel) Grid).CalibrationCaseType = _tool.CalibrationCase;
        }

        public override void SetNumberColumn()
        {
            AddColumn("Number", Resources.CalibrationGridColumnNumChannel_Txt, SettingsType.Number);
        }

        public override void SetSignalColumn()
        {
            AddColumn("Signal.SignalGui", _tool.Direction == TypeDirectionIO.Output ? Resources.CalibrationGridColumnCurSignal_Out_Txt : Resources.CalibrationGridColumnCurSignal_Txt, SettingsType.Signal);
        }

        public override void SetMeasuringColumn()
        {
            AddColumn("MeasuringValue.MeasuringValue", Resources.CalibrationGridColumnCurMeasuring_Txt, SettingsType.Measuring);
        }

        public override void SetCheckpointColumn()
        {
            // Each column binds one index of the row's CheckPoints list, CheckPoints[0] to
            // CheckPoints[n-1], all under the same header.
            for (var i = 0; i < PointCount; i++)
            {
                AddColumn($"CheckPoints[{i}]", Resources.CalibrationGridColumnPointFixation_Txt, SettingsType.Checkpoint);
            }
        }

        public override void SetCoefficientColumn()
        {
            // Only the first entry of each row's CalibrationParameters is bound.
            AddColumn("CalibrationParameters[0].K", Resources.Incline, SettingsType.Coefficient);
            AddColumn("CalibrationParameters[0].B", Resources.Offset, SettingsType.Coefficient);
        }

        public override void SetStatusColumn()
        {
            AddColumn("CalibrationStatus", Resources.CalibrationGridColumnStatus_Txt, SettingsType.Status);
        }

        public override void SetRows()
        {
            // One two-point algorithm instance is created here and shared by every row.
            var algorithm = new AlgorithmFactory().GetInstance(TypeAlgorithm.TwoPoint);
            foreach (var catalog in _catalogs)
            {
                // Only direct Parameter children of the catalog are used; deeper descendants are
                // not.
                var nodes = _config.Nodes.OfType<Parameter>().Where(p => p.TreeParentId == catalog.TreeId).ToList();
                var name = catalog.CalibrationParameter.Configuration.Name;
                // The view model gets the list index i, so points follow their stored order, not
                // their Number field.
                var checkPoints = catalog.CalibrationParameter.CheckPoints.Select((cp, i) =>
                {
                    var point = ViewModelSource.Create(() => new CheckPointViewModel(_ui, name, i, _tool.Direction));
                    point.Unit = catalog.CalibrationParameter.Configuration.Unit;
                    point.CheckPointValue = cp.Value;
                    return point;
                }).ToList();
                // Numbering continues after the rows already in the grid and starts at 1 in a
                // fresh grid.
                var number = Grid.Rows.Count + 1;
                var row = ViewModelSource.Create(() => new CaseGridRowViewModel(number,
                    nodes.Where(n => !ValueNodes.Contains(n.Name)).ToList(),
                    nodes.Where(n => ValueNodes.Contains(n.Name)).ToList(),
                    checkPoints, _device, _ui, algorithm));
                row.ParentViewModel = Grid;
                Grid.Rows.Add(row);
            }
        }

        public override void SetInstruction()
        {
            // The first catalog's unit is used for every point. Values from all catalogs are
            // joined with "; " and repeated texts dropped, so points 4 and 20 in two channels with
            // unit "mA" give "4 mA; 20 mA". With no unit, TrimEnd removes the trailing space, and
            // with no catalogs the text is empty.
            var unit = _catalogs.FirstOrDefault()?.CalibrationParameter.Configuration.Unit;
            ((GridViewModel) Grid).BeginCalibrationInstructionText = string.Join("; ",
                _catalogs.SelectMany(c => c.CalibrationParameter.CheckPoints).Select(cp => $"{cp.Value} {unit}".TrimEnd()).Distinct());
        }

        private void AddColumn(string field, string header, SettingsType settings)
        {
            // Every column except the measuring one is read-only.
            Grid.Columns.Add(new GridColumnViewModel {FieldBinding = field, Header = header, Settings = settings, ReadOnly = settings != SettingsType.Measuring});
        }
    }
}
