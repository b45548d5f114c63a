using Calibration.Configuration;
using Calibration.Configuration.TreeNodes;
using CalibrationCaseCommon.Extensions;
using CalibrationCaseCommon.Interface;
using CalibrationCaseCommon.ViewModels;
using CalibrationUtilityTool.CommonObject;
using DevExpress.Mvvm.DataAnnotations;

namespace CalibrationCaseCommon.Cases
{
    /// <summary>
    /// The runtime of a case made by the case editor: one grid per calibrated parameter, a row
    /// per channel reading its signal from the device and writing its coefficients back.
    /// </summary>
    [POCOViewModel]
    public class CaseCalibrationViewModel : CalibrationMainViewModelBase
    {
        public CaseCalibrationViewModel(ConfigurationCase config, Device device, ICaseLogger logger)
            : base(config, logger, new CaseGridBuilderFactory(config, device, logger))
        {
            PluginName = $"{config.Dev} ({config.ProtocolType})";
        }

        public ICaseLogger CaseLogger => Logger;

        protected override string InstructionGridSelectedMessage(string parameter, TypeDirectionIO direction)
        {
            return ("Direction_" + direction + "_Txt").GetResource() + ": " + (parameter.GetResource() ?? parameter);
        }
    }
}
