/*
 * Holds one calibration coefficient for a grid row. It keeps a full-precision Value and a rounded
 * ValueGui that the grid edits. Edits through ValueGui or digit key presses copy into Value and
 * mark the owning row as calculated by walking up two parent links, first CalibrationViewModel and
 * then GridRowViewModelBase, so ParentViewModel must be set before either is used. Validation
 * through IDataErrorInfo checks only the K coefficient, only while the row status is Calculated,
 * against a percentage band around DefaultValue. SavePrevious and RestorePrevious keep one
 * snapshot for undoing a recalculation.
 */
namespace CalibrationCaseCommon.ViewModels.GridViewModel
{
    using System;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Input;
    using Jalmenex.Configuration;
    using DevExpress.Mvvm;
    using DevExpress.Mvvm.DataAnnotations;
    using DevExpress.Mvvm.Native;
    using DevExpress.Mvvm.POCO;
    using Extensions;
    using Types;
    using Properties;

    /// <summary>ViewModel параметра калибровки</summary>
    [POCOViewModel]
    public class CalibrationParameterViewModel : IDataErrorInfo, ISupportParentViewModel
    {
        /// <summary>
        /// тип параметра
        /// </summary>
        private readonly TypeCalibrationParameter _type;

        /// <summary>
        /// Snapshot written by SavePrevious. It starts at the default, so RestorePrevious before
        /// any save returns DefaultValue.
        /// </summary>
        private double _prevValue;
        private double? _value;
        /// <summary>
        /// Display copy of the value. The Value setter writes it rounded, while the ValueGui setter
        /// writes it clamped but unrounded.
        /// </summary>
        private double? _valueGui;

        /// <summary> ViewModel родитель</summary>
        public object ParentViewModel { get; set; }

        /// <summary> Предыдущее значение (для хранения до пересчета)</summary>
        public double PrevValue => _prevValue;

        /// <summary> Значение по умолчанию</summary>
        public double DefaultValue { get; }

        public IDelegateCommand KeyPressCommand { get; }

        /// <summary>Конструктор</summary>
        public CalibrationParameterViewModel(double initValue, TypeCalibrationParameter type)
        {
            _type = type;
            
            // The field is already null, so the setter returns at its equality check and raises no
            // notifications.
            Value = null;
            DefaultValue = initValue;
            _prevValue = initValue;

            KeyPressCommand = new DelegateCommand<KeyEventArgs>(
                arg =>
                {
                    // Only top-row digits and numpad digits count. Minus, decimal point, Backspace
                    // and other keys leave the value and the status alone.
                    if ((((int) (arg.Key) >= (int) Key.D0) && ((int) (arg.Key) <= (int) Key.D9)) ||
                        ((int) (arg.Key) >= (int) Key.NumPad0) && ((int) (arg.Key) <= (int) Key.NumPad9))
                    {
                        // Copies the current display value into Value directly, skipping rounding
                        // and notifications. It then flags the row as calculated, so its RowStatus
                        // is evaluated again.
                        _value = _valueGui;
                        ((ParentViewModel as CalibrationViewModel).ParentViewModel as GridRowViewModelBase).SetCalibrationStatus(CalibrationStatus.Calculated);
                    }
                    
                },true);
        }

        /// <summary>Отображаемо ли значение</summary>
        public virtual bool IsVisible { get; set; }

        /// <summary> Значение коэфициента</summary>
        public double? Value
        {
            get => _value;
            set
            {
                if (_value.Equals(value)) return;
                _value = value;
                // Rounds to Extensions.CalibValueSignificantDigits for display; a null value stays
                // null.
                _valueGui = _value?.RoundToSignificantDigits(Extensions.CalibValueSignificantDigits);
                this.RaisePropertyChanged(e=>e.Value);
                this.RaisePropertyChanged(e=>e.ValueGui);
            }
        }

        /// <summary>
        /// Falls back to the default when no value is set, so an empty K reads 1.0 and an empty B
        /// reads 0.0, as CalibrationViewModel constructs them.
        /// </summary>
        public double ValueNotNullable => Value ?? DefaultValue;

        /// <summary> Строковое значение коэфициента</summary>
        public double? ValueGui
        {
            get => _valueGui;
            set
            {
                if (_valueGui.Equals(value)) return;
                // Clamps the input to the range -9999 to 9999; for example, 12000 is stored as
                // 9999.
                ValueGuiValidate(ref value);
                _valueGui = value;
                // Value gets the clamped number unrounded, and no change is raised for it. The row
                // status is then set to Calculated, which runs the tolerance check again.
                _value = value;
                this.RaisePropertyChanged(e => e.ValueGui);
                ((ParentViewModel as CalibrationViewModel).ParentViewModel as GridRowViewModelBase).SetCalibrationStatus(CalibrationStatus.Calculated);
            }
        }

        private void ValueGuiValidate(ref double? val)
        {
            // Comparisons with null are false, so a null value passes through unchanged.
            if (val < -9999)
            {
                val = -9999;
            }
            else
                if (val > 9999)
                {
                    val = 9999;
                }
        }

        /// <summary>
        /// Можно ли редактировать коэффициенты калибровки
        /// </summary>
        public bool CanInputCalibrationValue => (ParentViewModel as CalibrationViewModel).CanInputCalibrationValue;

        
        public void SetDefault()
        {
            // Goes through the Value setter, so ValueGui is rounded and both properties notify.
            Value = DefaultValue;
        }

        public void SetNull()
        {
            Value = null;
        }

        public void UpdateUI()
        {
            this.RaisePropertyChanged(e=>e.CanInputCalibrationValue);
        }

        public void SavePrevious()
        {
            // Stores the default instead of null, so a restore after an empty value yields
            // DefaultValue rather than null.
            _prevValue = ValueNotNullable;
        }

        public void RestorePrevious()
        {
            Value = _prevValue;
        }

        #region Валидация

        /// <summary>
        /// Every column gets the same message, because the object holds a single value.
        /// </summary>
        public string this[string columnName] => GetValidationError();

        public string Error => GetValidationError();

        public virtual bool IsValid => String.IsNullOrEmpty(GetValidationError());

        /// <summary> проверка корректности значений </summary>
        private string GetValidationError()
        {
            // значения проверяются только если у строки статус "рассчитана"
            if (!((ParentViewModel as CalibrationViewModel)?.ParentViewModel is GridRowViewModelBase row) ||
                row.CalibrationStatus?.Status != CalibrationStatus.Calculated)
                return String.Empty;
            switch (_type)
            {
                case TypeCalibrationParameter.K:
                    {
                        // The tolerance eps is a percentage of the default. With DefaultValue 1.0
                        // and a setting of 5, eps is 0.05 and the accepted band is 0.95 to 1.05
                        // inclusive. A null Value makes both lifted comparisons false, so it is
                        // reported as an error.
                        var eps = DefaultValue * Default.CoefficientRangePercentMm /100d;
                        if(!(DefaultValue - eps <= Value && Value <= DefaultValue + eps))
                            return Resources.CalibrationParameterValidateTxt;
                        return string.Empty;
                    }
                // B has no range check, so it is always valid.
                case TypeCalibrationParameter.B:
                    return string.Empty;
                default:
                    return string.Empty;
            }
        }

        #endregion


    }
}
