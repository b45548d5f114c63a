/*
 * Sensor selection cell of a grid row, validated through IDataErrorInfo. Choosing a sensor id
 * looks up the matching item and writes its unit into the masks of every check point in the parent
 * row. The masks follow the choice only when ParentViewModel is that row.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using CalibrationCaseToolMx210.Properties;
using CalibrationUtilityTool.CommonObject;
using DevExpress.Mvvm;
using DevExpress.Mvvm.DataAnnotations;
using DevExpress.Mvvm.Native;

namespace CalibrationCaseToolMx210.ViewModels.Additional.CalibrationGrid
{
    [POCOViewModel]
    public class CGridSensorCellViewModel : IDataErrorInfo, ISupportParentViewModel
    {
        protected string[] ValidatedProperties;

        public virtual int? SelectedId { get; set; }

        /// <summary>
        /// Called by the POCO proxy after SelectedId changes.
        /// </summary>
        protected void OnSelectedIdChanged()
        {
            // With no matching item the unit is empty, which gives the mask "####0.###### " with a
            // trailing space.
            var unit = SelectedItem?.Unit ?? string.Empty;
            if(!(ParentViewModel is CGridRowViewModel vm)) return;
            vm.CheckPoints.ForEach(cp => cp.UpdateMask(unit));
        }

        public virtual List<SensorParameterViewModel> Items { get; set; }

        public SensorParameterViewModel SelectedItem => 
            Items.FirstOrDefault(e => e.Id == SelectedId);

        public CGridSensorCellViewModel()
        {
            ValidatedProperties = new[] { "SelectedId"};
        }

        public string this[string columnName] => GetValidationError(columnName);

        public string Error => string.Empty;

        public virtual bool IsValid => ValidatedProperties.All(property => GetValidationError(property) == null);

        private string GetValidationError(string propertyName)
        {
            // Only names listed in ValidatedProperties are checked; any other name returns null,
            // meaning no error.
            if (ValidatedProperties == null || Array.IndexOf(ValidatedProperties, propertyName) < 0) return null;
            string str = null;
            // A null SelectedId is the only failing case, and it yields the Error resource text.
            if (propertyName == "SelectedId")
                if (!SelectedId.HasValue)
                    str = Resources.Error;
            return str;
        }

        public object ParentViewModel { get; set; }
    }
}
