/*
 * A one-way WPF converter that turns a CalibrationStatusViewModel into localized status text.
 * ConvertBack throws because the text is never parsed back.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using CalibrationCaseCommon.Properties;
using CalibrationCaseCommon.ViewModels.GridViewModel;

namespace CalibrationCaseCommon.Converters
{
    /// <summary>
    /// The text of a row's calibration status; while fixing, the point being fixed is named.
    /// </summary>
    public class CalibrationStatusConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var status = value as CalibrationStatusViewModel;
            // A value that is not a status view model, or is null, switches on null and falls to
            // the default case, which is empty text; NotSelected also shows empty text.
            switch (status?.Status)
            {
                case CalibrationStatus.Empty:
                    return Resources.CalibrationStatusEmpty_Txt;
                case CalibrationStatus.InFixation:
                    // PointNumber counts from zero, so point 0 shows as the fixation text followed
                    // by " 1".
                    return Resources.CalibrationStatusFixation_Txt + " " + (status.PointNumber + 1);
                case CalibrationStatus.Calculated:
                    return Resources.CalibrationStatusCalculated_Txt;
                case CalibrationStatus.Error:
                    return Resources.CalibrationStatusError_Txt;
                case CalibrationStatus.Written:
                    return Resources.CalibrationStatusWritten_Txt;
                default:
                    return string.Empty;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
