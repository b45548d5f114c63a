/*
 * Updates device firmware by running the firmware file as an external process with silent and
 * port-name arguments, and turns its progress lines on standard output into 0 to 100 reports.
 * UpdateFirmware creates a ten-minute cancellation source and stores the progress sink, runs
 * ProcessWriter on a task and clears both afterwards; the output handlers use these fields while
 * the process runs. Any non-blank line on standard error cancels the token, so the result is false
 * even when the process exits with 0. Before starting, it waits up to 20 seconds for the pool to
 * stop reporting the port as busy.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Adjustment.CommunicationManager;
using Configurer.CommonObjects.Exceptions;
using Jalmenex.Common.Tools.Logging;
using System.Runtime.Serialization;

namespace CommonFileConfigurationCommunication.Communications.Loaders
{
    [DataContract(IsReference = true)]
    public class Pr200Loader : IFirmwareLoader
    {
        #region Constructor

        public Pr200Loader(SerialPortDeviceCommunicationSettings settings)
        {
            _settings = settings;
        }

        #endregion

        #region Fields and properties

        [DataMember] private SerialPortDeviceCommunicationSettings _settings;
        private CancellationTokenSource _tokenSource;
        private IProgress<int> _progress;
        private static readonly System.Text.Encoding LoaderEncoding = Encoding.UTF8;
        /// <summary>
        /// The UTF-8 preamble (byte order mark) characters are trimmed from parsed values and error
        /// lines, because redirected lines may carry them.
        /// </summary>
        private static readonly char[] PreambuleChars = LoaderEncoding.GetChars(LoaderEncoding.GetPreamble());
        private const string SilentAttribute = "/silent";
        private const string PortAttribute = "/portname:";
        private const string ProgressString = "progressValue=";
        private const string ProgressMaxValueString = "progressMaxValue=";
        /// <summary>
        /// With MaxValue 100, Step 1 and Delta 0, progress values are reported unchanged until a
        /// max-value line arrives.
        /// </summary>
        private int MaxValue { get; set; } = 100;
        private double Step { get; set; } = 1;

        public IDeviceCommunicationSettings CommunicationSettings
        {
            get => _settings;
            set
            {
                if (value is SerialPortDeviceCommunicationSettings settings)
                {
                    _settings = settings;
                    return;
                }

                // Any other type is rejected with an ArgumentException that names it.
                throw new ArgumentException($"{value.GetType().FullName} to {nameof(Pr200Loader)}.{nameof(_settings)}");
            }
        }

        /// <summary>
        /// Delta holds the first progress value after a max-value line; IsInitialState marks that
        /// the next progress line must set it.
        /// </summary>
        private int Delta { get; set; }
        private bool IsInitialState { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Polls every 100 ms while the pool reports the port busy, and returns once it is free or
        /// once interval milliseconds have passed, without signalling which case happened.
        /// </summary>
        public void CommunicationPortAwaiter(string name, int interval)
        {
            var start = DateTime.Now;
            while (CommunicationPool.IsBusySerialPortConnection(name))
            {
                Thread.Sleep(100);
                var stopTime = DateTime.Now;
                if ((stopTime - start).TotalMilliseconds > interval)
                    return;
            }
        }

        public async Task<bool> UpdateFirmware(string filePath, IProgress<int> progress = null)
        {
            // The source cancels itself after ten minutes. The token stops the task only if it has
            // not yet started, so the flag is checked again after ProcessWriter returns.
            _tokenSource = new CancellationTokenSource(TimeSpan.FromMinutes(10));
            _progress = progress;
            try
            {
                return (await Task.Factory.StartNew(() => ProcessWriter(filePath), _tokenSource.Token)) &&
                       !_tokenSource.IsCancellationRequested;
            }
            catch (Exception ex)
            {
                // Any exception, including cancellation before the task starts, is logged and
                // turned into false.
                JalmenexLogging.LogErrorException(typeof(Pr200Loader), nameof(UpdateFirmware), filePath, ex, string.Empty);
                return false;
            }
            finally
            {
                // Each run gets its own token and sink.
                _tokenSource = null;
                _progress = null;
            }
        }

        private bool ProcessWriter(string filePath)
        {
            // Arguments become, for example, "/silent /portname:COM3". Both streams are redirected
            // and decoded as UTF-8 so the handlers can parse them, which needs UseShellExecute set
            // to false.
            var targ = new ProcessStartInfo
            {
                FileName = filePath,
                Arguments = $"{SilentAttribute} {PortAttribute}{_settings.SerialPort}",
                UseShellExecute = false,
                RedirectStandardError = true,
                StandardErrorEncoding = LoaderEncoding,
                StandardOutputEncoding = LoaderEncoding,
                RedirectStandardOutput = true
            };
            CommunicationPortAwaiter(_settings.SerialPort, 20000);
            using (var process = new Process { StartInfo = targ })
            {
                process.ErrorDataReceived += ProcessOnErrorDataReceived;
                process.OutputDataReceived += ProcessOnOutputDataReceived;
                process.Start();
                process.BeginErrorReadLine();
                process.BeginOutputReadLine();
                process.WaitForExit();
                // Exit code 0 is the only success.
                return process.ExitCode == 0;
            }
        }

        /// <summary>
        /// Example: "progressMaxValue=250" sets MaxValue to 250 and arms the initial state. The
        /// next "progressValue=50" sets Delta to 50 and Step to (250-50)/100 = 2, and reports 0. A
        /// later "progressValue=150" reports (150-50)/2 = 50. Parse failures are logged, not
        /// thrown.
        /// </summary>
        private void ProcessOnOutputDataReceived(object sender, DataReceivedEventArgs e)
        {
            try
            {
                if (e?.Data != null)
                {
                    if (e.Data.StartsWith(ProgressMaxValueString))
                    {
                        // Only the text after the first '=' is parsed, with preamble characters
                        // trimmed from both ends.
                        MaxValue = int.Parse(e.Data.Substring(e.Data.IndexOf("=", StringComparison.Ordinal) + 1).Trim(PreambuleChars));
                        IsInitialState = true;
                    }

                    // A max-value line never starts with "progressValue=", so the two branches
                    // never both run for one line.
                    if (e.Data.StartsWith(ProgressString))
                    {
                        if (IsInitialState)
                        {
                            Delta = int.Parse(e.Data.Substring(e.Data.IndexOf("=", StringComparison.Ordinal) + 1).Trim(PreambuleChars));
                            // If Delta equals MaxValue, Step is 0, and every later report fails in
                            // Convert.ToInt32 and is logged instead.
                            Step = (MaxValue - Delta) / 100.0;
                            IsInitialState = false;
                        }
                        _progress?.Report(Convert.ToInt32(Math.Round((int.Parse(e.Data.Substring(e.Data.IndexOf("=", StringComparison.Ordinal) + 1).Trim(PreambuleChars)) - Delta) / Step)));
                    }
                }
            }
            catch (Exception ex)
            {
                JalmenexLogging.LogErrorException(typeof(Pr200Loader), nameof(UpdateFirmware), e?.Data, ex, string.Empty);
            }
        }

        private void ProcessOnErrorDataReceived(object sender, DataReceivedEventArgs e)
        {
            // A null line at end of stream, and lines that are blank or hold only preamble
            // characters, are ignored. Any other line cancels the run and is logged.
            if (string.IsNullOrWhiteSpace(e?.Data?.Trim(PreambuleChars)))
                return;
            _tokenSource.Cancel();
            JalmenexLogging.LogErrorMessage(typeof(Pr200Loader), nameof(UpdateFirmware), string.Empty, e.Data, string.Empty);
        }

        #endregion
    }
}
