using System.Threading.Tasks;

namespace CalibrationCaseCommon.Interface
{
    /// <summary>
    /// A calibration case as the calibration tool runs it: named, polled while shown, and asked
    /// before it is closed.
    /// </summary>
    public interface ICalibrationMainViewModel
    {
        string PluginName { get; }

        Task PollingStart();

        void PollingStop();

        bool CheckPossibleToClose();

        void Dispose();
    }
}
