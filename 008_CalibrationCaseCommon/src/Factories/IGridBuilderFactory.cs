using CalibrationCaseCommon.Builders;
using CalibrationCaseCommon.Logging;
using CalibrationCaseCommon.ViewModels.ToolbarGridViewModels;

namespace CalibrationCaseCommon.Factories
{
    /// <summary>
    /// Makes the grid builder of each calibration characteristic, and holds the UI services its
    /// rows report through.
    /// </summary>
    public interface IGridBuilderFactory
    {
        CalibrationCaseUi UiInteraction { get; }

        GridBuilder GetInstance(ToolCalibrationCheckedViewModel tool);
    }
}
