/*
 * One calibration grid row that joins the direction, parameter, sensor and check point value
 * cells; IsVisible drives the grid's row filter.
 */
using System.Collections.Generic;
using DevExpress.Mvvm.DataAnnotations;

namespace CalibrationCaseToolMx210.ViewModels.Additional.CalibrationGrid
{
    [POCOViewModel]
    public class CGridRowViewModel
    {
        public virtual bool IsVisible { get; set; }
        
        public virtual bool ShowInUi { get; set; }

        public virtual CGridDirectionCellViewModel Direction { get; set; }

        public virtual CGridParameterCellViewModel Parameter { get; set; }

        public virtual CGridSensorCellViewModel SensorType { get; set; }

        public virtual IList<CGridValueColumnViewModel> CheckPoints { get; set; }

        /// <summary>
        /// Hidden rows count as valid; a visible row is valid only when its sensor cell has a
        /// selection.
        /// </summary>
        public bool IsValid => !IsVisible || SensorType.IsValid;
    }
}
