/*
 * Shows a signal reading in a grid row. SetSignal accepts text, null or a number and fills both
 * the display text and the numeric Signal. It then passes the numeric value to every check point
 * of the parent GridRowViewModel for its statistics.
 */
namespace CalibrationCaseCommon.ViewModels.GridViewModel
{
    using System;
    using DevExpress.Mvvm;
    using Extensions;
    using DevExpress.Mvvm.DataAnnotations;
    using DevExpress.Mvvm.Native;
    using DevExpress.Mvvm.POCO;
    using Properties;
    using CalibrationUtilityTool.CommonResources.Extensions;

    /// <summary> Модель представления значения сигнала </summary>
    [POCOViewModel]
    public class SignalViewModel : ISupportParentViewModel
    {
        /// <summary> Конструктор</summary>
        public SignalViewModel()
        {
        }

        /// <summary> ViewModel родитель</summary>
        public object ParentViewModel { get; set; }

        private double? _signal{ get; set; }

        /// <summary> Строковое значение </summary>
        public virtual string SignalGui { get; set; }

        public void SetSignal(object value)
        {
            switch (value)
            {
                // Text is shown as it is and counts as no numeric reading.
                case string s:
                    SignalGui = s;
                    Signal = null;
                    break;
                case null:
                {
                    SignalGui = string.Empty;
                    Signal = null;
                    break;
                }
                default:
                {
                    SignalGui = Convert.ToDouble(value).RoundToSignificantDigits(Extensions.ValueSignificantDigits).ToString();
                    Signal = Convert.ToDouble(value);
                    break;
                }
            }
            
            ((GridRowViewModel)ParentViewModel).CheckPoints.ForEach(chk =>
            {
                // Check points receive null for text or missing readings.
                chk.FillStatistics(Signal);
            });
        }

        /// <summary> Значение</summary>
        public double? Signal
        {
            get => _signal;
            private set
            {
                // Records whether a value was present before the assignment, to detect a switch
                // between null and a number.
                var valueNotNull = _signal != null;
                if (_signal == value) return;
                _signal = value;
                this.RaisePropertyChanged(e => e.Signal);
                // Command availability is queried again only when a reading appears or disappears,
                // such as null to 2.5 or 2.5 to null. A change from 2.5 to 2.6 does not trigger
                // it.
                if (!valueNotNull && value != null || valueNotNull && value == null)
                {
                    UiExtension.RaiseInvalidateRequerySuggested();
                }
            }
        }
    }

}
