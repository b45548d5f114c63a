/*
 * Hands out a new CaseGridBuilder for each checked tool. Every builder shares the case
 * configuration, the device and one CalibrationCaseUi built once from the logger, so the rows of
 * every grid report through the same UI object.
 */
using Calibration.Configuration;
using CalibrationCaseCommon.Builders;
using CalibrationCaseCommon.Factories;
using CalibrationCaseCommon.Interface;
using CalibrationCaseCommon.Logging;
using CalibrationCaseCommon.ViewModels.ToolbarGridViewModels;
using CalibrationUtilityTool.CommonObject;

namespace CalibrationCaseCommon.Cases
{
    public class CaseGridBuilderFactory : IGridBuilderFactory
    {
        private readonly ConfigurationCase _config;
        private readonly Device _device;

        public CaseGridBuilderFactory(ConfigurationCase config, Device device, ICaseLogger logger)
        {
            _config = config;
            _device = device;
            UiInteraction = new CalibrationCaseUi(logger);
        }

        public CalibrationCaseUi UiInteraction { get; }

        public GridBuilder GetInstance(ToolCalibrationCheckedViewModel tool)
        {
            // A builder is built fresh on each call and none is kept.
            return new CaseGridBuilder(_config, tool, _device, UiInteraction);
        }
    }
}
