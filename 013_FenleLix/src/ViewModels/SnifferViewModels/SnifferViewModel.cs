/*
 * Runs a device traffic sniffer session and feeds three panes: a message table, a raw-bytes view
 * and a frame description. A toolbar button toggles the session. Starting it awaits Polling, which
 * retries the sniffer start and the interception setup every 1.5 s, reads length-prefixed packets
 * from the device's ISnifferService into the table, and goes back to a fresh start after a short
 * read or an error. Two System.Timers timers run beside the loop: one sends a heartbeat packet
 * each second, the other posts a table upload to the dispatcher every 0.5 s. IsInSnifferMode and
 * CouldSnifferReconnect are shared flags that the loop, both timer handlers and the stop path
 * read.
 */
using Configurer.CommonObjects.Services;
using CommonMxCommunication.DeviceStructs.Sniffer;
using CommonMxCommunication.Factories.Sniffer;
using Adjustment.ModbusConfigurations.Frames;
using DevExpress.Mvvm;
using DevExpress.Mvvm.POCO;
using DevExpress.Xpf.Bars;
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Media;
using System.Timers;
using Jalmenex.Common.Tools.Logging;
using Jalmenex.Configuration;
using FenleLix.Localization.Properties;
using DevExpress.Mvvm.DataAnnotations;
using FenleLix.Classes;
using Jalmenex.UI.Framework.Converters;
using UIThemes;

namespace FenleLix.ViewModels.SnifferViewModels
{
    [POCOViewModel]
    public class SnifferViewModel : ViewModelBase
    {
        private TableViewModel _tableViewModel;
        private DescriptionViewModel _descriptionViewModel;
        private PacketRawDataViewModel _packetRawDataViewModel;

        #region Public properties

        public ObservableCollection<IBarItem> ToolBarControlItems { get; set; }
        public BarButtonItem StartSnifferButton { get; set; }
        public BarButtonItem OpenJournalButton { get; set; }
        public BarButtonItem ClearJournalButton { get; set; }
        /// <summary>
        /// True while a session is wanted. Polling rechecks it before each await, and both timer
        /// handlers stop their timer once it is false, so clearing it is what ends a session.
        /// </summary>
        public bool IsInSnifferMode { get; set; }
        /// <summary>
        /// Keeps Polling's outer loop restarting the sniffer after a break. It is toggled together
        /// with IsInSnifferMode, so the two stay equal except where a failed stop clears both.
        /// </summary>
        public bool CouldSnifferReconnect { get; set; }
        /// <summary>
        /// Lets only the first start failure raise a notification. The first start attempt sets it
        /// false whether it succeeds or fails, so later reconnect failures only write to the
        /// console.
        /// </summary>
        public bool IsNeededToShowNotification { get; set; }
        public System.Timers.Timer HeartBeatTimer { get; set; }
        public System.Timers.Timer UploadTimer { get; set; }

        public TableViewModel TableContentControl
        {
            get => _tableViewModel;
            set
            {
                _tableViewModel = value;
                this.RaisePropertyChanged(vm => vm.TableContentControl);
            }
        }

        public DescriptionViewModel DescriptionContentControl
        {
            get => _descriptionViewModel;
            set
            {
                _descriptionViewModel = value; 
                this.RaisePropertyChanged(vm => vm.DescriptionContentControl);
            }
        }

        public PacketRawDataViewModel PacketRawDataContentControl
        {
            get => _packetRawDataViewModel;
            set
            {
                _packetRawDataViewModel = value; 
                this.RaisePropertyChanged(vm => vm.PacketRawDataContentControl);
            }
        }

        private MainWindowViewModel ParentViewModel { get; }

        public ISaveFileDialogService SaveFileDialogService =>
            ParentViewModel.ServiceContainer.GetService<ISaveFileDialogService>();

        #endregion

        #region Private properties

        private DeviceViewModel Device { get; set; }

        #endregion

        #region Constructor
        /// <summary>
        /// The timers are created here but not started; only StartPolling starts them, after the
        /// interception settings have been sent.
        /// </summary>
        public SnifferViewModel(MainWindowViewModel parentViewModel, DeviceViewModel device)
        {
            ParentViewModel = parentViewModel;
            Device = device;
            IsNeededToShowNotification = true;
            SetHeartBeatTimer();
            SetUploadTimer();
            CreateToolbar();
            CreateControls();
        }
        #endregion

        #region Methods

        /// <summary>
        /// Builds the instance through ViewModelSource so it becomes a DevExpress POCO view model.
        /// The parent supplies services and the dispatcher, and the device supplies the sniffer
        /// connection.
        /// </summary>
        public static SnifferViewModel Create(MainWindowViewModel parentViewModel, DeviceViewModel device)
        {
            return ViewModelSource.Create(() => new SnifferViewModel(parentViewModel, device));
        }

        #region ToolBar methods

        private void CreateToolbar()
        {
            // The command runs InteractSnifferAsync. A session's first call stays pending until
            // Polling returns, so the stop click runs while that call is still awaiting.
            StartSnifferButton = new BarButtonItem
            {
                Content = Resources.Sniffer_StartSnifferButtonTxt,
                BarItemDisplayMode = BarItemDisplayMode.ContentAndGlyph,
                Glyph = (ImageSource) new BitmapToImageSourceConverter().Convert(Icons16Pixel.Start,
                    typeof(ImageSource), null, System.Globalization.CultureInfo.CurrentCulture),
                Command = new AsyncCommand(InteractSnifferAsync, () => true, true, true)
            };
            OpenJournalButton = new BarButtonItem
            {
                Content = Resources.Sniffer_OpenJournal,
                BarItemDisplayMode = BarItemDisplayMode.ContentAndGlyph,
                Glyph = (ImageSource) new BitmapToImageSourceConverter().Convert(Icons16Pixel.Open,
                    typeof(ImageSource), null, System.Globalization.CultureInfo.CurrentCulture),
                Command = new AsyncCommand(OpenJournal, CanOpenJournal, true)
            };
            // Enabled only while the table has at least one row. The null-conditional reads make
            // the check false before CreateControls has run.
            ClearJournalButton = new BarButtonItem
            {
                Content = Resources.Sniffer_ClearJournal,
                BarItemDisplayMode = BarItemDisplayMode.ContentAndGlyph,
                Glyph = (ImageSource) new BitmapToImageSourceConverter().Convert(Icons16Pixel.Close,
                    typeof(ImageSource), null, System.Globalization.CultureInfo.CurrentCulture),
                Command = new AsyncCommand(ClearJournal, () => TableContentControl?.Messages?.Count > 0, true)
            };
            ToolBarControlItems = new ObservableCollection<IBarItem>
            {
                StartSnifferButton, new BarItemSeparator(), OpenJournalButton, ClearJournalButton
            };
        }

        /// <summary>
        /// Enables the open button only when the Log subfolder under the sniffer logging path
        /// exists and holds at least one file.
        /// </summary>
        public bool CanOpenJournal()
        {
            var path = Path.Combine(Config.SnifferLoggingPath, "Log");
            return Directory.Exists(path) && Directory.GetFiles(path).Any();
        }

        #endregion

        private void CreateControls()
        {
            TableContentControl = TableViewModel.Create(this);
            PacketRawDataContentControl = PacketRawDataViewModel.Create();
            DescriptionContentControl = DescriptionViewModel.Create();
        }

        /// <summary>
        /// Each click flips both flags. Turning off sends the stop packet. Turning on awaits
        /// Polling for the whole session, so the clean-up after it runs only when the loop returns,
        /// once a later click or a failed stop has cleared the flags. The clean-up stops both
        /// timers and unlocks the sniffer log file that StartPolling locked.
        /// </summary>
        public async Task InteractSnifferAsync()
        {
            await ButtonsClickingProcessor.SendAnalytics(ButtonsGroups.Gateway, Resources.Sniffer_StartSnifferButtonTxt);
            IsInSnifferMode = !IsInSnifferMode;
            CouldSnifferReconnect = !CouldSnifferReconnect;
            if (!IsInSnifferMode)
            {
                await StopSnifferAsync();
            }
            else
            {
                await Polling();
                HeartBeatTimer.Stop();
                UploadTimer.Stop();
                JalmenexLogging.UnLockSnifferLogFile();
            }
        }

        /// <summary>
        /// Shows the Stop icon and text while a session is active and the Start ones otherwise, so
        /// it must run after IsInSnifferMode changes.
        /// </summary>
        private void ChangeUi()
        {
            StartSnifferButton.Glyph = IsInSnifferMode
                ? (ImageSource) new BitmapToImageSourceConverter().Convert(Icons16Pixel.Stop, typeof(ImageSource), null,
                    System.Globalization.CultureInfo.CurrentCulture)
                : (ImageSource)new BitmapToImageSourceConverter().Convert(Icons16Pixel.Start, typeof(ImageSource), null,
                    System.Globalization.CultureInfo.CurrentCulture);
            StartSnifferButton.Content = IsInSnifferMode
                ? Resources.Sniffer_StopSnifferButtonTxt
                : Resources.Sniffer_StartSnifferButtonTxt;
        }

        private void LockUi()
        {
            StartSnifferButton.IsEnabled = false;
        }

        private void UnLockUi()
        {
            StartSnifferButton.IsEnabled = true;
        }

        /// <summary>
        /// Each pass of the outer loop starts the sniffer, then sends the interception settings,
        /// retrying each every 1.5 s, and then reads packets. A short read or any exception
        /// releases the connection, adds a reconnect row and breaks to the next pass. The loop
        /// returns as soon as a mode check finds IsInSnifferMode cleared.
        /// </summary>
        private async Task Polling()
        {
            ChangeUi();
            var snifferService = Device.Device.DeviceCommunication.GetService<ISnifferService>();
            while (CouldSnifferReconnect)
            {
                if (!IsInSnifferMode)
                    return;
                while (!await StartSnifferAsync())
                {
                    if (!IsInSnifferMode)
                        return;
                    Console.WriteLine("Try to start");
                    await Task.Delay(TimeSpan.FromMilliseconds(1500));
                }
                if (!IsInSnifferMode)
                    return;

                while (!await StartPolling())
                {
                    if (!IsInSnifferMode)
                        return;
                    Console.WriteLine("Try to start polling");
                    await Task.Delay(TimeSpan.FromMilliseconds(1500));
                }

                while (IsInSnifferMode)
                {
                    try
                    {
                        if (!IsInSnifferMode)
                            return;
                        // Each frame starts with a 4-byte header whose bytes 2–3 hold the frame's
                        // total length, header included.
                        var headerPacket = await snifferService.ReadPacket(4);
                        if (headerPacket?.Length == 4)
                        {
                            // BitConverter reads these bytes in the machine's byte order. For
                            // example, 0x0C 0x00 on a little-endian machine gives 12, so 8 more
                            // bytes are read and a 12-byte packet goes to the table.
                            var packetLength = BitConverter.ToUInt16(headerPacket, 2);
                            if (packetLength > 4)
                            {
                                if (!IsInSnifferMode)
                                    return;
                                var body = await snifferService.ReadPacket(packetLength - 4);
                                var packet = headerPacket.Concat(body).ToArray();
                                TableContentControl.AddMessage(packet);
                                Console.WriteLine("Some packet");
                            }
                            else
                            {
                                // A length of 4 or less means the header is the whole frame. It is
                                // decoded only to recognise a heartbeat, and decode errors are
                                // printed rather than rethrown, so reading continues.
                                try
                                {
                                    if (SnifferPacketFactory.DecryptPacket(headerPacket) is
                                        HeartBeatSnifferPacket)
                                        Console.WriteLine("HeartBeat packet");
                                }
                                catch(Exception ex)
                                {
                                    Console.WriteLine(ex);
                                }
                            }
                        }
                        else if (headerPacket?.Length < 4)
                        {
                            // A short read counts as a lost link. The heartbeat stops, the
                            // connection is released and, if the session is still wanted, a
                            // reconnect row is added before the outer loop restarts the sniffer. A
                            // null header matches neither length test, so the loop simply reads
                            // again.
                            HeartBeatTimer.Stop();
                            snifferService.ReleaseSnifferConnection();
                            if (IsInSnifferMode)
                                TableContentControl.AddMessage(null, true);
                            break;
                        }
                    }
                    catch (TimeoutException ex)
                    {
                        // A timeout gets the same reconnect handling as a short read, and the
                        // localized timeout text is logged with it.
                        Console.WriteLine("Timeout Exception");
                        JalmenexLogging.LogErrorException(typeof(SnifferViewModel), "Polling", string.Empty,
                            Resources.Sniffer_TimeoutError + "\n", ex);
                        HeartBeatTimer.Stop();
                        snifferService.ReleaseSnifferConnection();
                        if (IsInSnifferMode)
                            TableContentControl.AddMessage(null, true);
                        break;
                    }
                    catch (Exception ex)
                    {
                        // Any other exception also leads to a reconnect, with its message logged.
                        Console.WriteLine("General Exception");
                        JalmenexLogging.LogErrorException(typeof(SnifferViewModel), "Polling", string.Empty, ex.Message, ex);
                        HeartBeatTimer.Stop();
                        snifferService.ReleaseSnifferConnection();
                        if (IsInSnifferMode)
                            TableContentControl.AddMessage(null, true);
                        break;
                    }
                }
            }
        }

        public void SetHeartBeatTimer()
        {
            // Once started, Elapsed fires every second on a thread-pool thread.
            HeartBeatTimer = new System.Timers.Timer(1000) {AutoReset = true};
            HeartBeatTimer.Elapsed += OnTimedEvent;
        }

        public void SetUploadTimer()
        {
            // Elapsed fires every 500 ms off the UI thread. The handler therefore posts the upload
            // to the dispatcher, because UploadNotes changes a bound collection.
            UploadTimer = new System.Timers.Timer(500) { AutoReset = true };
            UploadTimer.Elapsed += OnUploadTimerTimedEvent;
        }

        /// <summary>
        /// async void: no caller observes its exceptions, so a failed SendPacket is caught and
        /// written to the console here.
        /// </summary>
        private async void OnTimedEvent(object source, ElapsedEventArgs e)
        {
            var snifferService = Device.Device.DeviceCommunication.GetService<ISnifferService>();
            var heartBeatPacket = new HeartBeatSnifferPacket();
            // The timer stops itself on the first tick after the session ends, without sending.
            if (!IsInSnifferMode)
            {
                HeartBeatTimer.Stop();
                return;
            }

            try
            {
                await snifferService.SendPacket(heartBeatPacket.GetBytes());
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
        }

        private void OnUploadTimerTimedEvent(object source, ElapsedEventArgs e)
        {
            // Like the heartbeat handler, it stops its own timer once the session has ended.
            if (!IsInSnifferMode)
            {
                UploadTimer.Stop();
                return;
            }
            ParentViewModel.DispatcherService.BeginInvoke(() =>
            {
                TableContentControl.UploadNotes();
            });
        }

        /// <summary>
        /// Returns true once the service's start completes and false on any exception; Polling
        /// turns false into a 1.5 s retry. Each failure adds a reconnect row to the table.
        /// </summary>
        private async Task<bool> StartSnifferAsync()
        {
            try
            {
                Console.WriteLine("Try to start sniffer");
                var snifferService = Device.Device.DeviceCommunication.GetService<ISnifferService>();
                await snifferService.StartSnifferAsync();
                IsNeededToShowNotification = false;
                Console.WriteLine("Sniffer started");
                return true;
            }
            catch (Exception)
            {
                TableContentControl.AddMessage(null, true);
                // A notification appears only for a failure before any success. ShowAsync is not
                // awaited.
                if (IsNeededToShowNotification)
                {
                    IsNeededToShowNotification = false;
                    ParentViewModel.NotificationService.CreateCustomNotification(
                        new NotificationViewModel(Resources.Sniffer_StartSnifferErrorTitle,
                            Resources.Sniffer_StartSnifferErrorMessage, false)).ShowAsync();
                    Console.WriteLine("Connection error");
                }
                else
                {
                    Console.WriteLine("Reconnection error");
                }

                return false;
            }
    }

        /// <summary>
        /// Stops the heartbeat and sends the stop-exchange packet, then disables the start button
        /// for 1.5 s before resetting its icon and text. It does not end Polling directly; the read
        /// loop ends when it sees IsInSnifferMode cleared.
        /// </summary>
        private async Task StopSnifferAsync()
        {
            try
            {
                HeartBeatTimer.Stop();
                var snifferService = Device.Device.DeviceCommunication.GetService<ISnifferService>();
                var packet = new StopExchangeSnifferPacket();
                await snifferService.SendPacket(packet.GetBytes());
                LockUi();
                await Task.Delay(TimeSpan.FromMilliseconds(1500));
                UnLockUi();
                ChangeUi();
            }
            catch (Exception ex)
            {
                // If stopping fails, the session is still regarded as stopped and the error is logged.
                // Both flags are cleared here because WindowClosing calls this without clearing them.
                IsInSnifferMode = false;
                CouldSnifferReconnect = false;
                JalmenexLogging.LogErrorException(typeof(SnifferViewModel), "StopSnifferAsync", string.Empty, ex.Message, ex);
                ParentViewModel.DispatcherService.BeginInvoke(ChangeUi);
            }
        }

        /// <summary>
        /// Waits one second, sends the interception settings and reads a 4-byte reply without
        /// checking its content. It then starts both timers and locks the sniffer log file. Any
        /// failure returns false, so Polling retries.
        /// </summary>
        private async Task<bool> StartPolling()
        {
            try
            {
                await Task.Delay(1000);
                var snifferService = Device.Device.DeviceCommunication.GetService<ISnifferService>();
                var startSnifferPacket = new InterceptionSettingsSnifferPacket() {InterceptionMask = 0xff};
                await snifferService.SendPacket(startSnifferPacket.GetBytes());
                await snifferService.ReadPacket(4);
                UploadTimer.Start();
                HeartBeatTimer.Start();
                JalmenexLogging.LockSnifferLogFile();
                Console.WriteLine("Start polling");
                return true;
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                return false;
            }
        }

        /// <summary>
        /// Fills the raw-data and description panes from the selected row. A row whose localized
        /// message type is not the request text is described as a response. With no selection, the
        /// panes keep their old content.
        /// </summary>
        public void SelectionChanged()
        {
            if (TableContentControl.SelectedItem != null)
            {
                PacketRawDataContentControl.SetRawData(TableContentControl.SelectedItem.RawData);
                DescriptionContentControl.ShowDescription(
                    TableContentControl.SelectedItem.MessageType ==
                    Resources.Sniffer_Request
                        ? MessageType.Request
                        : MessageType.Response, TableContentControl.SelectedItem.ModbusFrame);
            }
        }

        /// <summary>
        /// Opens the Log subfolder in Explorer, but it tests only that the parent logging folder
        /// exists.
        /// </summary>
        public async Task OpenJournal()
        {
            await ButtonsClickingProcessor.SendAnalytics(ButtonsGroups.Gateway, Resources.Sniffer_OpenJournal);
            var processStartInfo = new ProcessStartInfo
            {
                Arguments = Path.Combine(Config.SnifferLoggingPath, "Log"),
                FileName = "explorer.exe"
            };
            if (Directory.Exists(Config.SnifferLoggingPath)) Process.Start(processStartInfo);
        }

        /// <summary>
        /// Clears the table together with its pending buffer, then the raw-data and description
        /// panes.
        /// </summary>
        public async Task ClearJournal()
        {
            await ButtonsClickingProcessor.SendAnalytics(ButtonsGroups.Gateway, Resources.Sniffer_ClearJournal);
            TableContentControl.Clear();
            PacketRawDataContentControl.Clear();
            DescriptionContentControl.Clear();
        }

        /// <summary>
        /// Gives the description pane's detailed text to TableViewModel.CopyRow for the clipboard.
        /// </summary>
        public string GetDetailedDescription()
        {
            return DescriptionContentControl.GetDetailedDescription();
        }

        /// <summary>
        /// Runs StopSnifferAsync on a thread-pool thread and waits for it. Nothing is done if no
        /// session is active.
        /// </summary>
        public async Task WindowClosing()
        {
            if (IsInSnifferMode)
            {
                await Task.Run(StopSnifferAsync);
            }
        }

        #endregion
    }
}
