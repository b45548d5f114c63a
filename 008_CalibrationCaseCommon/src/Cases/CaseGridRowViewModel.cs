/*
 * Drives one calibrated channel against the device. The constructor picks the Signal, Incline and
 * Offset values by exact name and takes the presets from the generic parameters. Each Set step
 * first reads what the device holds into a saved dictionary and only then writes. The matching
 * Restore step puts the saved values back and clears them, so it does nothing when called again or
 * when nothing was set. Every device exchange goes through ReadFromDevice or WriteToDevice, which
 * turn failures into null or false instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CalibrationCalculation.Interfaces;
using CalibrationCaseCommon.Interface;
using CalibrationCaseCommon.Logging;
using CalibrationCaseCommon.Properties;
using CalibrationCaseCommon.ViewModels.GridViewModel;
using CalibrationUtilityTool.CommonObject;
using Configurer.CommonObjects.CommunicationClasses;
using DevExpress.Mvvm.DataAnnotations;
using Jalmenex.Common.Tools.Logging;
using CaseParameter = Calibration.Configuration.TreeNodes.Parameter;
using DeviceParameter = Configurer.CommonObjects.ConfigurationClasses.Parameter;

namespace CalibrationCaseCommon.Cases
{
    /// <summary>
    /// A channel of a calibrated parameter: polls its signal, writes K and B to the Incline and
    /// Offset values, and while selected holds the case's presets and default coefficients on the
    /// device, putting back what the device held before.
    /// </summary>
    [POCOViewModel]
    public class CaseGridRowViewModel : GridRowViewModel
    {
        private readonly DeviceParameter _signal;
        private readonly DeviceParameter _incline;
        private readonly DeviceParameter _offset;
        /// <summary>
        /// Target values captured at construction, so later assignments to a parameter's Value by
        /// Put do not change what SetGenericPreset writes.
        /// </summary>
        private readonly Dictionary<DeviceParameter, object> _presets;
        /// <summary>
        /// What the device held before the presets were put; null when there is nothing to restore.
        /// </summary>
        private Dictionary<DeviceParameter, object> _savedPresets;
        /// <summary>
        /// Coefficients the device held before the defaults were written; cleared by a restore or
        /// by a successful WriteCoefficients, so written results are not rolled back.
        /// </summary>
        private Dictionary<DeviceParameter, object> _savedCoefficients;

        public CaseGridRowViewModel(int number, IList<CaseParameter> genericParameters, IList<CaseParameter> valueParameters,
            IList<CheckPointViewModel> checkPoints, Device device, ICalibrationCaseUi uiInteraction, ICalibrationCalculation calcAlgorithm)
            : base(number, genericParameters, valueParameters, null, checkPoints, device, uiInteraction, calcAlgorithm)
        {
            // A case without a value named exactly "Signal" leaves this null.
            _signal = valueParameters.FirstOrDefault(p => p.Name == "Signal")?.ToDeviceParameter(device);
            _incline = valueParameters.FirstOrDefault(p => p.Name == "Incline")?.ToDeviceParameter(device);
            _offset = valueParameters.FirstOrDefault(p => p.Name == "Offset")?.ToDeviceParameter(device);
            _presets = genericParameters.Select(p => p.ToDeviceParameter(device)).ToDictionary(p => p, p => p.Value);
        }

        private ICaseLogger Journal => UiInteraction.CaseLogger;

        private IEnumerable<DeviceParameter> Coefficients => new[] {_incline, _offset}.Where(p => p != null);

        /// <summary>
        /// A point is fixed against a reference value: its own, or the one measured for the row.
        /// </summary>
        public override bool IsMeasuringValid(bool checkpoinMeasuring)
        {
            return checkpoinMeasuring || MeasuringValue.MeasuringValue.HasValue;
        }

        /// <summary>
        /// A device that does not answer gives no signal (a point being fixed then fails with
        /// NoSignal), and polling goes on.
        /// </summary>
        public override async Task Polling(CancellationToken cancellationToken)
        {
            object value = null;
            (await ReadFromDevice(new[] {_signal}))?.TryGetValue(_signal, out value);
            // Checked after the await so a cancelled poll does not push a late reading into the
            // row.
            cancellationToken.ThrowIfCancellationRequested();
            Signal.SetSignal(value);
        }

        public override async Task<bool> WriteCoefficients()
        {
            // Only the first calibration set is written; First throws if there is none.
            var calibration = CalibrationParameters.First();
            var written = await Write(calibration.K.ValueNotNullable, calibration.B.ValueNotNullable);
            if (written)
            {
                // Success makes the new K and B the previous values, and dropping the saved
                // coefficients keeps RestoreCoefficientPreset from overwriting them.
                calibration.SavePrevious();
                _savedCoefficients = null;
                DefCoefficientApplied = false;
                Journal.PushMessage(string.Format(Resources.LogWriteCalibrationParameters, Number), TypeCaseLog.Journal);
            }

            SetCalibrationStatus(written ? ViewModels.GridViewModel.CalibrationStatus.Written : ViewModels.GridViewModel.CalibrationStatus.Error);
            return written;
        }

        protected override async Task<bool> SetGenericPreset()
        {
            // With no presets nothing is read, _savedPresets stays null, and RestoreGenericPreset
            // also returns true at once.
            if (!_presets.Any())
            {
                return true;
            }

            _savedPresets = await ReadFromDevice(_presets.Keys);
            Journal.PushMessage(Resources.LogSetPresets, TypeCaseLog.Journal);
            // If the read failed, nothing is put and false is returned, so the device keeps its
            // own presets.
            return _savedPresets != null && await Put(_presets);
        }

        protected override async Task<bool> RestoreGenericPreset()
        {
            if (_savedPresets == null)
            {
                return true;
            }

            var saved = _savedPresets;
            // Cleared before the write, so a failed put is not retried by a second restore call.
            _savedPresets = null;
            Journal.PushMessage(Resources.LogRestoreOriginalPresets, TypeCaseLog.Journal);
            return await Put(saved);
        }

        protected override async Task<bool> SetDefCoefficientPreset()
        {
            // Same read-then-write order as the presets: a failed read skips writing the default K
            // and B.
            _savedCoefficients = await ReadFromDevice(Coefficients);
            var calibration = CalibrationParameters.First();
            return _savedCoefficients != null && await Write(calibration.K.DefaultValue, calibration.B.DefaultValue);
        }

        protected override async Task<bool> RestoreCoefficientPreset()
        {
            if (_savedCoefficients == null)
            {
                return true;
            }

            var saved = _savedCoefficients;
            _savedCoefficients = null;
            return await Put(saved);
        }

        protected override void CalibrationResetNotification()
        {
            Journal.PushMessage(string.Format(Resources.LogRestorePrevCalibrationParameters, Resources.Incline, Resources.Offset), TypeCaseLog.Journal);
        }

        private Task<bool> Write(double k, double b)
        {
            // Convert.ToDecimal throws OverflowException for NaN, infinity or values outside the
            // decimal range; 1.5 becomes 1.5m.
            _incline.Value = Convert.ToDecimal(k);
            _offset.Value = Convert.ToDecimal(b);
            return WriteToDevice(Coefficients);
        }

        private Task<bool> Put(Dictionary<DeviceParameter, object> values)
        {
            // Assigns every value first, then sends all keys in a single write.
            foreach (var pair in values)
            {
                pair.Key.Value = pair.Value;
            }

            return WriteToDevice(values.Keys);
        }

        /// <summary>
        /// Null when the device does not answer.
        /// </summary>
        private async Task<Dictionary<DeviceParameter, object>> ReadFromDevice(IEnumerable<DeviceParameter> parameters)
        {
            try
            {
                return await Device.DeviceCommunication.ReadParametersValues(parameters);
            }
            catch (Exception e)
            {
                // The exception is logged and swallowed, and callers see only null.
                JalmenexLogging.LogErrorException(GetType(), nameof(ReadFromDevice), string.Empty, e);
                return null;
            }
        }

        /// <summary>
        /// False when the device refuses the values or does not answer.
        /// </summary>
        private async Task<bool> WriteToDevice(IEnumerable<DeviceParameter> parameters)
        {
            try
            {
                // Any status other than Success counts as a failed write.
                return (await Device.DeviceCommunication.WriteParameters(parameters)).Status == ReadWriteStatus.Success;
            }
            catch (Exception e)
            {
                JalmenexLogging.LogErrorException(GetType(), nameof(WriteToDevice), string.Empty, e);
                return false;
            }
        }
    }
}
