/*
 * A checkable toolbar item for one calibration characteristic, identified by direction, parameter
 * name, type and calibration case, which owns the grid shown when it is selected. It narrows the
 * inherited command's CanExecute so that switching to another characteristic is allowed only when
 * every row in the currently checked item's grid is either not selected or already written.
 */
using System.Linq;
using CalibrationCaseCommon.Extensions;
using CalibrationCaseCommon.ViewModels.GridViewModel;
using Calibration.Configuration.TreeNodes;
using DevExpress.Mvvm;
using DevExpress.Mvvm.DataAnnotations;

namespace CalibrationCaseCommon.ViewModels.ToolbarGridViewModels
{
    [POCOViewModel]
    public class ToolCalibrationCheckedViewModel : ToolCheckedViewModel, ICalibrationDescription, ISupportParentViewModel
    {
        protected override bool CanCommand()
        {
            // An item that is already checked depends only on its enabled state.
            if (IsChecked)
            {
                return IsEnabled;
            }

            var toolBar = ParentViewModel as ToolbarGridViewModel;
            if (toolBar != null)
            {
                var checkedItem = toolBar.Items.FirstOrDefault(e => e.IsChecked);
                if (checkedItem != null)
                {
                    // For example, rows with statuses Written and NotSelected pass, while a single
                    // row in any other status blocks switching; an empty grid passes because All
                    // is true when there are no rows.
                    var isAllWritten = checkedItem.CalibrationGrid.Rows.All(r =>
                                                                r.CalibrationStatus.Status == CalibrationStatus.NotSelected ||
                                                                r.CalibrationStatus.Status == CalibrationStatus.Written);

                    return IsEnabled & isAllWritten;
                }
            }

            // Without a toolbar parent or a checked item, only IsEnabled counts.
            return IsEnabled;
        }

        /// <summary>
        /// Направление передачи - вход или выход.
        /// </summary>
        public TypeDirectionIO Direction { get; set; }

        /// <summary>
        /// Имя калибруемого параметра
        /// </summary>
        public string CalibrationParameterName { get; set; }

        /// <summary>
        /// Тип калибруемой характеристики
        /// </summary>
        public string CalibrationParameterType { get; set; }

        /// <summary>
        /// Тип калибровочного случая 
        /// </summary>
        public string CalibrationCase { get; set; }

        public GridViewModel.GridViewModel CalibrationGrid { get; set; }


        public System.Object ParentViewModel { get; set; }
    }
}
