using System.ComponentModel;
using System.Windows.Controls;
using Calibration.Configuration;

namespace CalibrationUtilityTool.CommonObject.CalibrationCases
{
    /// <summary>
    /// The editor of one calibration case that a case plug-in hands to the calibration tool.
    /// </summary>
    public interface ICalibrationCaseTool
    {
        ContentControl View { get; }

        INotifyPropertyChanged ViewModel { get; }

        bool IsValid { get; }

        ConfigurationCase GetConfiguration();

        void SetEditing(bool editing);
    }
}
