/*
 * Checks a deserialized calibration tree against two rules and logs every violation instead of
 * stopping at the first. The first rule is that each channel's calibration algorithm in inputs and
 * outputs has as many coefficients as points. The second is that an input sensor with any channel
 * holding an AinH setting has both LowLimit and MaxLimit set. IsValid runs all checks so that
 * every error is logged in one pass, and returns false if any check failed.
 */
using System.Linq;
using Calibration.Configuration.CalibrationTree;
using FenleLix.Localization.Properties;
using Jalmenex.Common.Tools.Logging;

namespace Calibration.Configuration
{
    public class CalibrationTreeValidator : ICalibrationTreeValidator
    {
        /// <inheritdoc />
        public bool IsValid(CalibrationTree.CalibrationTree calibrationTree)
        {
            bool res = true;

            // The checks are not short-circuited, so the limits check still runs and logs when
            // counts are wrong.
            if (!ValidatePointsAndCoefficientsCount(calibrationTree))
            {
                res  = false;
            }
            
            // A null Inputs section skips the limits check and counts as valid.
            if (calibrationTree.Inputs != null && !ValidateScaleAndLimitsForInputs(calibrationTree.Inputs))
            {
                res = false;
            }

            return res;
        }

        /// <summary>
        /// Возвращает true если количество коэффициентов в алгоритме и количество точек совпадает, иначе false
        /// </summary>
        private bool ValidatePointsAndCoefficientsCount(CalibrationTree.CalibrationTree calibrationTree)
        {
            bool inputsRes = true;
            bool outputsRes = true;
            if(calibrationTree.Inputs != null)
            {
                inputsRes = ValidatePointsAndCoefficientsCountForInputs(calibrationTree.Inputs);
            }
            
            if(calibrationTree.Outputs != null)
            {
                outputsRes = ValidatePointsAndCoefficientsCountForOutputs(calibrationTree.Outputs);
            }

            // Both results are already computed, so a missing section counts as valid rather than
            // failing.
            return inputsRes & outputsRes;
        }

        /// <summary>
        /// Возвращает true если количество коэффициентов в алгоритме и количество точек совпадает для Inputs, иначе false
        /// </summary>
        private bool ValidatePointsAndCoefficientsCountForInputs(InOutputs inputs)
        {
            bool res = true;

            // Requires Sensors, each sensor's Channels, and each channel's algorithm lists to be
            // non-null; a null throws NullReferenceException.
            foreach (var sensor in inputs.Sensors)
            {
                // A channel with 3 coefficients and 4 points is selected; one with 0 and 0 passes.
                // The query is lazy and runs in the foreach below.
                var invalidChannels = sensor.Channels.Where(channel =>
                        channel.CalibrationAlgorithm.CalibrationCoefficients.Count !=
                        channel.CalibrationAlgorithm.CalibrationPoints.Count);

                foreach (var invalidChannel in invalidChannels)
                {
                    res = false;
                    // The message names the channel, the sensor and the Inputs section, and is
                    // logged once per mismatched channel.
                    JalmenexLogging.LogErrorMessage(GetType(), "ValidatePointsAndCoefficientsCountForInputs",
                        string.Empty,
                        string.Format(Resources.ConfigurationProtocol_CalibrationTreeCountsError,
                            invalidChannel.ChannelName.FullName, sensor.FullName, Resources.Inputs), "");
                }
            }

            return res;
        }
        
        /// <summary>
        /// Возвращает true если количество коэффициентов в алгоритме и количество точек совпадает для Outputs, иначе false
        /// </summary>
        private bool ValidatePointsAndCoefficientsCountForOutputs(InOutputs outputs)
        {
            bool res = true;

            foreach (var sensor in outputs.Sensors)
            {
                // Same rule as for inputs, with the Outputs label in the log.
                var invalidChannels = sensor.Channels.Where(channel =>
                    channel.CalibrationAlgorithm.CalibrationCoefficients.Count !=
                    channel.CalibrationAlgorithm.CalibrationPoints.Count);

                foreach (var invalidChannel in invalidChannels)
                {
                    res = false;

                    JalmenexLogging.LogErrorMessage(GetType(), "ValidatePointsAndCoefficientsCountForOutputs",
                        string.Empty,
                        string.Format(Resources.ConfigurationProtocol_CalibrationTreeCountsError,
                            invalidChannel.ChannelName.FullName, sensor.FullName, Resources.Outputs), "");
                }
            }

            return res;
        }
        
        /// <summary>
        /// Возвращает true если у каналов с включенными AinH установлены LowLimit и MaxLimit
        /// </summary>
        private bool ValidateScaleAndLimitsForInputs(InOutputs inputs)
        {
            bool res = true;

            foreach (var sensor in inputs.Sensors)
            {
                foreach (var channel in sensor.Channels)
                {
                    // Channels with no settings list cannot need limits and are skipped.
                    if (channel.Settings != null)
                    {
                        // This is an exact type match, so a type derived from AinH does not
                        // trigger the check.
                        if (channel.Settings.Any(setting => setting.GetType() == typeof(AinH)))
                        {
                            // The limits belong to the sensor, not the channel. A sensor with two
                            // AinH channels and no limits logs the same error twice.
                            if (sensor.LowLimit == null || sensor.MaxLimit == null)
                            {
                                res = false;
                                JalmenexLogging.LogErrorMessage(GetType(), "ValidateScaleAndLimitsForInputs",
                                    string.Empty,
                                    string.Format(Resources.ConfigurationProtocol_CalibrationTreeLimitsError,
                                        sensor.FullName), "");
                            }
                        }
                    }
                }
            }

            return res;
        }
    }
}
