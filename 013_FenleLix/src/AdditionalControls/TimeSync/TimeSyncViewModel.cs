/*
 * Backs a time-synchronisation window: it shows a ticking clock time, lets the user change it by
 * hand, from the PC clock or by picking a time zone, and writes it to every time service in a
 * string-keyed lookup. The constructor makes the view model the window's DataContext, starts a
 * one-second DispatcherTimer that advances SyncDateTime, and starts a background read that loads
 * the time and zone of the first device to answer. SyncDateTime is the shared state: its setter
 * pins the date unless _wasReset is set just before, and it feeds three analogue-clock values.
 * Reads and writes sort each device into outcome lists and show one notification per non-empty
 * list; activating a failure notification repeats the whole read or write.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Configurer.CommonObjects.Exceptions;
using Configurer.CommonObjects.Services;
using DevExpress.Mvvm;
using Jalmenex.Common.Tools.Logging;
using FenleLix.Localization.Properties;
using Jalmenex.UI.Framework.ViewModels;
using FenleLix.Messages;
using FenleLix.ViewModels;

namespace FenleLix.AdditionalControls.TimeSync
{
    public class TimeSyncViewModel : Jalmenex.UI.Framework.ViewModels.ViewModelBase
    {
        /// <summary>
        /// Groups of time services; each key is the text listed in notifications for its services
        /// and is added once per service tried, so a key with several services can appear more than
        /// once.
        /// </summary>
        private readonly ILookup<string, ITimeService> _communications;
        /// <summary>
        /// Advances the shown time by one second per tick; it is stopped while the time editor has
        /// focus and when the window closes.
        /// </summary>
        private readonly DispatcherTimer _timer = new DispatcherTimer();

        private DateTime _syncDateTime;
        private TimeZoneInfo _selectedTimeZone;

        private bool _isWriteButtonEnabled = true;

        /// <summary>
        /// Raw clock parts copied from SyncDateTime on each assignment; the Analogue getters turn
        /// them into positions on a 0–12 dial.
        /// </summary>
        private double _analogueHours;
        private double _analogueMinutes;
        private double _analogueSeconds;

        /// <summary>
        /// Sets nothing: the lookup, window, commands and time zone list stay null, and no timer or
        /// read is started.
        /// </summary>
        public TimeSyncViewModel()
        {
            
        }

        /// <summary>
        /// Subscribes to the window's Closed event to stop the timer, and shows local PC time until
        /// the background read replaces it. Of selectedCom only CanSyncTimeZone is used; the device
        /// name and address arguments are not stored.
        /// </summary>
        public TimeSyncViewModel(
            ILookup<string, ITimeService> communications, 
            ITimeService selectedCom, 
            Window mainView,
            string selectedDeviceName,
            string selectedDeviceAddress)
        {
            _mainView = mainView;
            mainView.Closed += OnMainViewClosed;
            mainView.DataContext = this;

            _communications = communications;

            IsTimeZoneAvailabe = selectedCom.CanSyncTimeZone;

            _syncDateTime = DateTime.Now;

            TimeZones = new ObservableCollection<TimeZoneInfo>(TimeZoneInfo.GetSystemTimeZones());
            // Assigned to the field, not the property, because the property setter would convert
            // SyncDateTime between zones before the zone was set.
            _selectedTimeZone = TimeZoneInfo.Local;
            
            SyncCommand = new CommandBase(SyncWithPc);
            WriteCommand = new CommandBase(WriteToDevices);
            // Pausing ticks while the time editor has focus keeps the timer from changing the
            // value the user is typing.
            TimeEditGotFocusCommand = new CommandBase(() => _timer.Stop());
            TimeEditLostFocusCommand = new CommandBase(() => _timer.Start());

            _timer.Tick += OnTimerTick;
            _timer.Interval = TimeSpan.FromMilliseconds(1000);
            _timer.Start();

            // The read starts on a thread-pool thread, so the constructor returns before any
            // device answers.
            Task.Run(() => GetActualDeviceTime());
        }

        /// <summary>
        /// Asks each service for its time in turn, awaiting each answer. Only the first successful
        /// answer sets the shown time and zone; later answers are only recorded as successes. Each
        /// non-empty failure list gets its own notification, shown through the window's dispatcher.
        /// </summary>
        private async void GetActualDeviceTime()
        {
            var success = new List<string>();
            var failed = new List<string>();
            var failedOffline = new List<string>();
            var failedConflict = new List<string>();
            bool setTimeInfo = false;

            foreach (var serialPortCom in _communications)
            {
                foreach (var com in serialPortCom)
                {
                    try
                    {
                        var info = await com.GetTimeInfo();

                        if (!setTimeInfo)
                        {
                            setTimeInfo = true;

                            // _wasReset lets this assignment carry a date other than the current
                            // one, e.g. when the device clock is on a different day.
                            _wasReset = true;
                            SyncDateTime = info.DateTime;
                            // Written to the field so the device time is not converted from the
                            // previous zone; the change is then raised by hand for the bound zone
                            // selector.
                            _selectedTimeZone = info.TimeZone;
                            RaisePropertyChanged(() => SelectedTimeZone);
                        }

                        success.Add(serialPortCom.Key);
                    }
                    catch (DeviceOfflineException e)
                    {
                        failedOffline.Add(serialPortCom.Key);
                        Messenger.Default.Send(new DeviceOnlineStatusChangeMessage(e.DeviceAddress, false));
                    }
                    catch (DeviceConflictException e)
                    {
                        // Conflicts flagged IsMxDevice are reported like an offline device; other
                        // conflicts are reported as conflicts and the device is marked online.
                        if (e.IsMxDevice)
                        {
                            failedOffline.Add(serialPortCom.Key);
                            Messenger.Default.Send(new DeviceOnlineStatusChangeMessage(e.DeviceAddress, false));
                        }
                        else
                        {
                            failedConflict.Add(serialPortCom.Key);
                            Messenger.Default.Send(new DeviceConflictStatusChangeMessage(e.DeviceAddress, e.DeviceId));
                            Messenger.Default.Send(new DeviceOnlineStatusChangeMessage(e.DeviceAddress, true));
                        }
                    }
                    catch (Exception e)
                    {
                        failed.Add(serialPortCom.Key);
                        JalmenexLogging.LogErrorException(this.GetType(), "GetActualDeviceTime", string.Empty, e);
                    }
                }
            }

            if (failedOffline.Any())
            {
                var warningText = FenleLix.Localization.Properties.Resources.TimeNotificationFailReadOffline + "\n" +
                                  FenleLix.Localization.Properties.Resources.DeviceListColon + "\n" +
                                  AppendDevicesNames(failedOffline);

                // Invoke runs the lambda on the UI thread and returns the ContinueWith task, which
                // is awaited, so the next notification is shown only after this one closes and its
                // result has been handled.
                await _mainView.Dispatcher.Invoke(() => NotificationService.CreateCustomNotification(
                        new NotificationViewModel(FenleLix.Localization.Properties.Resources.TimeNotificationFailReadTitle, warningText))
                    .ShowAsync().ContinueWith(OnGetActualDeviceTime, TaskScheduler.FromCurrentSynchronizationContext()));
            }

            if (failedConflict.Any())
            {
                var warningText = FenleLix.Localization.Properties.Resources.NotificationConflictMessage + "\n" +
                                  FenleLix.Localization.Properties.Resources.DeviceListColon + "\n" +
                                  AppendDevicesNames(failedConflict);

                await _mainView.Dispatcher.Invoke(() => NotificationService.CreateCustomNotification(
                        new NotificationViewModel(FenleLix.Localization.Properties.Resources.TimeNotificationFailReadTitle, warningText))
                    .ShowAsync().ContinueWith(OnGetActualDeviceTime, TaskScheduler.FromCurrentSynchronizationContext()));
            }

            // General read failures have no continuation, so activating this notification does not
            // retry.
            if (failed.Any())
            {
                var warning = string.Format(FenleLix.Localization.Properties.Resources.TimeNotificationFailRead, FenleLix.Brand.Properties.Resources.AppTitleMessage) + "\n" +
                              FenleLix.Localization.Properties.Resources.DeviceListColon + "\n" +
                              AppendDevicesNames(failed);

                await _mainView.Dispatcher.Invoke(() => NotificationService.CreateCustomNotification(
                        new NotificationViewModel(FenleLix.Localization.Properties.Resources.TimeNotificationFailReadTitle, warning))
                    .ShowAsync());
            }
        }

        /// <summary>
        /// Runs on the UI context after a read-failure notification closes. It does nothing once
        /// the window is no longer visible; activation restarts the read of every device.
        /// task.Result throws AggregateException if the notification task faulted or was cancelled,
        /// and that is swallowed; an unknown result still throws ArgumentOutOfRangeException.
        /// </summary>
        private void OnGetActualDeviceTime(Task<NotificationResult> task)
        {
            try
            {
                if (!_mainView.IsVisible)
                    return;
                var result = task.Result;
                switch (result)
                {
                    case NotificationResult.Activated:
                        GetActualDeviceTime();
                        break;
                    case NotificationResult.UserCanceled:
                        break;
                    case NotificationResult.TimedOut:
                        break;
                    case NotificationResult.ApplicationHidden:
                        break;
                    case NotificationResult.Dropped:
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
            catch (AggregateException) { }
        }

        /// <summary>
        /// Adds a fixed second per tick instead of reading a clock, so time spent with the timer
        /// stopped, such as while editing, is not caught up.
        /// </summary>
        private void OnTimerTick(object sender, EventArgs eventArgs)
        {
            SyncDateTime = SyncDateTime.AddMilliseconds(1000);
        }

        private readonly Window _mainView;

        private void OnMainViewClosed(object sender, EventArgs eventArgs)
        {
            _timer.Stop();
        }


        private INotificationService NotificationService { get { return GetService<INotificationService>(); } }

        /// <summary>
        /// _wasInitialized is false only until the first SyncDateTime assignment; _wasReset is a
        /// one-shot flag that callers set just before assigning SyncDateTime and that the setter
        /// clears.
        /// </summary>
        private bool _wasInitialized;
        private bool _wasReset;

        /// <summary>
        /// After the first assignment, setting a value on a different day keeps the old date and
        /// takes only the time of day, so ticking past midnight does not change the date; e.g.
        /// 23:59:59 on the 5th plus one second shows 00:00:00 on the 5th. A preceding Sync with PC,
        /// device read or zone change (_wasReset) lets the date change once.
        /// </summary>
        public DateTime SyncDateTime
        {
            get
            {
                return _syncDateTime;
            }
            set
            {
                if (_wasInitialized && !_wasReset)
                {
                    if (SyncDate.Date == value.Date)
                    {
                        _syncDateTime = value;
                    }
                    else
                    {
                        //Делаем так, чтобы дата оставалась старой, несмотря на изменения в часах, минутах и секундах
                        var previous = SyncDate.Date;
                        _syncDateTime = value;
                        _syncDateTime = new DateTime(previous.Year, previous.Month, previous.Day, value.Hour, value.Minute, value.Second);
                    }
                }
                else
                {
                    _syncDateTime = value;
                }
                RaisePropertyChanged(() => SyncDateTime);
                RaisePropertyChanged(() => SyncDate);
                // Set seconds, then minutes, then hours: each analogue getter also reads the next
                // smaller unit, so that unit must be stored before the larger one raises its
                // change.
                AnalogueSeconds = _syncDateTime.Second;
                AnalogueMinutes = _syncDateTime.Minute;
                AnalogueHours = _syncDateTime.Hour;
                _wasInitialized = true;
                _wasReset = false;
            }
        }

        /// <summary>
        /// Date part for a date editor; the getter returns the full value. Setting it swaps the
        /// date and keeps the time of day, e.g. the 5th at 14:30:15 set to the 7th gives the 7th at
        /// 14:30:15. It writes the field directly, so the pinning rule and _wasReset are bypassed,
        /// only SyncDate raises a change, and later ticks keep the new date.
        /// </summary>
        public DateTime SyncDate
        {
            get
            {
                return _syncDateTime;
            }
            set
            {
                _syncDateTime = value.Date.AddMilliseconds(_syncDateTime.TimeOfDay.TotalMilliseconds);
                RaisePropertyChanged(() => SyncDate);
            }
        }

        //Command: Sync with PC
        public ICommand SyncCommand { get; private set; }
        /// <summary>
        /// Converts the current UTC time into the selected zone instead of using local time, and
        /// _wasReset lets the date change, e.g. 01:00 UTC in a UTC−5 zone gives 20:00 of the
        /// previous day.
        /// </summary>
        private void SyncWithPc()
        {
            _wasReset = true;
            SyncDateTime = TimeZoneInfo.ConvertTimeFromUtc(DateTime.UtcNow, SelectedTimeZone);
            RaisePropertyChanged(() => SyncDate);
        }

        //Command: Write to device
        public ICommand WriteCommand { get; private set; }

        /// <summary>
        /// Raises a change only when the value actually differs; it is false while a write runs.
        /// </summary>
        public bool IsWriteButtonEnabled
        {
            get
            {
                return _isWriteButtonEnabled;
            }
            set
            {
                if (_isWriteButtonEnabled == value)
                    return;
                _isWriteButtonEnabled = value;
                RaisePropertyChanged(() => IsWriteButtonEnabled);
            }
        }

        /// <summary>
        /// Writes SyncDateTime and SelectedTimeZone to every service in turn, with the button
        /// disabled until the notifications are posted. The values are read again for each device,
        /// so a tick during the awaits gives later devices a later time. Notifications are shown
        /// only while the window is active, one per non-empty list.
        /// </summary>
        private async void WriteToDevices()
        {
            IsWriteButtonEnabled = false;

            var success = new List<string>();
            var failed = new List<string>();
            var failedOffline = new List<string>();
            var failedNotSupported = new List<string>();

            foreach (var serialPortCom in _communications)
            {
                foreach (var com in serialPortCom)
                {
                    try
                    {
                        await com.SetTime(new DeviceTimeInfo(SyncDateTime, SelectedTimeZone));
                        success.Add(serialPortCom.Key);
                    }
                    catch (DeviceOfflineException e)
                    {
                        failedOffline.Add(serialPortCom.Key);
                        Messenger.Default.Send(new DeviceOnlineStatusChangeMessage(e.DeviceAddress, false));
                    }
                    catch (DeviceConflictException e)
                    {
                        // Unlike the read, a conflict without IsMxDevice goes to the general
                        // failure list here, and no online-status message is sent.
                        if (e.IsMxDevice)
                        {
                            failedOffline.Add(serialPortCom.Key);
                            Messenger.Default.Send(new DeviceOnlineStatusChangeMessage(e.DeviceAddress, false));
                        }
                        else
                        {
                            failed.Add(serialPortCom.Key);
                            Messenger.Default.Send(new DeviceConflictStatusChangeMessage(e.DeviceAddress, e.DeviceId));
                        }
                    }
                    catch (NotSupportedException)
                    {
                        // Services that throw NotSupportedException get a notification with its
                        // own text.
                        failedNotSupported.Add(serialPortCom.Key);
                    }
                    catch (Exception)
                    {
                        failed.Add(serialPortCom.Key);
                    }
                }
            }

            // While the window is not active, these results are not reported at all.
            if (failedOffline.Any() && _mainView.IsActive)
            {
                var warningText = FenleLix.Localization.Properties.Resources.TimeNotificationFailOffline + "\n" +
                                  FenleLix.Localization.Properties.Resources.DeviceListColon + "\n" +
                                  AppendDevicesNames(failedOffline);

                    _mainView.Dispatcher.Invoke(() => NotificationService.CreateCustomNotification(
                            new NotificationViewModel(FenleLix.Localization.Properties.Resources.TimeNotificationFailTitle, warningText))
                        .ShowAsync().ContinueWith(OnWriteToDevices, TaskScheduler.FromCurrentSynchronizationContext()));
            }

            if (failedNotSupported.Any() && _mainView.IsActive)
            {
                var warningText = FenleLix.Localization.Properties.Resources.TimeNotificationFailNotSupported + "\n" +
                                  FenleLix.Localization.Properties.Resources.DeviceListColon +"\n" +
                                  AppendDevicesNames(failedNotSupported);

                _mainView.Dispatcher.Invoke(() => NotificationService.CreateCustomNotification(
                        new NotificationViewModel(FenleLix.Localization.Properties.Resources.TimeNotificationFailTitle, warningText))
                    .ShowAsync().ContinueWith(OnWriteToDevices, TaskScheduler.FromCurrentSynchronizationContext()));
            }

            if (failed.Any() && _mainView.IsActive)
            {
                // This notification has no explanatory line, only the list header and the device
                // names.
                var warningText = FenleLix.Localization.Properties.Resources.DeviceListColon + "\n" +
                                  AppendDevicesNames(failed);

                _mainView.Dispatcher.Invoke(() => NotificationService.CreateCustomNotification(
                        new NotificationViewModel(FenleLix.Localization.Properties.Resources.TimeNotificationFailTitle, warningText))
                    .ShowAsync().ContinueWith(OnWriteToDevices, TaskScheduler.FromCurrentSynchronizationContext()));
            }

            if (success.Any() && _mainView.IsActive)
            {
                var successText = FenleLix.Localization.Properties.Resources.TimeNotificationSuccess + "\n" +
                                  AppendDevicesNames(success);

                // The success notification has no continuation, so activating it does not write
                // again.
                _mainView.Dispatcher.Invoke(() => NotificationService.CreateCustomNotification(
                        new NotificationViewModel(FenleLix.Localization.Properties.Resources.TimeNotificationSuccessTitle, successText, true))
                    .ShowAsync());
            }

            IsWriteButtonEnabled = true;
        }

        /// <summary>
        /// Same handling as the read continuation, except that activation repeats the write to
        /// every device, including those that succeeded before.
        /// </summary>
        private void OnWriteToDevices(Task<NotificationResult> task)
        {
            try
            {
                if (!_mainView.IsVisible)
                    return;
                var result = task.Result;
                switch (result)
                {
                    case NotificationResult.Activated:
                        WriteToDevices();
                        break;
                    case NotificationResult.UserCanceled:
                        break;
                    case NotificationResult.TimedOut:
                        break;
                    case NotificationResult.ApplicationHidden:
                        break;
                    case NotificationResult.Dropped:
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
            catch (AggregateException) { }
        }

        //Commands: Time Edit
        public ICommand TimeEditGotFocusCommand { get; private set; }
        public ICommand TimeEditLostFocusCommand { get; private set; }
        public ICommand EditValueChangedCommand { get; private set; }

        //Is there a device to support TZ sync?
        public bool IsTimeZoneAvailabe { get; private set; }

        //List of available time zones
        public ObservableCollection<TimeZoneInfo> TimeZones { get; private set; }

        /// <summary>
        /// Converts the shown time from the old zone to the new one before storing the new zone,
        /// because the conversion needs the old zone as its source; e.g. 12:00 in UTC+3 becomes
        /// 10:00 in UTC+1, and 00:30 becomes 22:30 of the previous day, which _wasReset allows.
        /// </summary>
        public TimeZoneInfo SelectedTimeZone
        {
            get
            {
                return _selectedTimeZone;
            }
            set
            {
                _wasReset = true;
                SyncDateTime = TimeZoneInfo.ConvertTime(SyncDateTime, _selectedTimeZone, value);
                _selectedTimeZone = value;
                RaisePropertyChanged(() => SelectedTimeZone);
            }
        }

        //Clock stuff
        public double AnalogueHours
        {
            get
            {
                // Hour hand on a 0–12 scale with the minutes as a fraction, e.g. 14:30 gives 2 +
                // 0.5 = 2.5.
                return _analogueHours % 12 + _analogueMinutes / 60;
            }
            set
            {
                _analogueHours = value;
                RaisePropertyChanged(() => AnalogueHours);
            }
        }
        public double AnalogueMinutes 
        {
            get
            {
                // Minute hand on the same 0–12 scale: minutes plus seconds as a fraction, times
                // 12/60, e.g. 30:00 gives 6 and 45:30 gives 9.1.
                return (_analogueMinutes + _analogueSeconds / 60) / 60 * 12;
            }
            set
            {
                _analogueMinutes = value;
                RaisePropertyChanged(() => AnalogueMinutes);
            }
        }
        public double AnalogueSeconds
        {
            get
            {
                // Second hand on the 0–12 scale with no fractional part, e.g. 15 seconds gives 3.
                return _analogueSeconds / 60 * 12;
            }
            set
            {
                _analogueSeconds = value;
                RaisePropertyChanged(() => AnalogueSeconds);
            }
        }

        /// <summary>
        /// Each entry becomes its own line starting with "- ", with duplicates kept in order; an
        /// empty sequence gives an empty string.
        /// </summary>
        private string AppendDevicesNames(IEnumerable<string> devices)
        {
            var sb = new StringBuilder();
            foreach (var device in devices)
            {
                sb.AppendLine("- " + device);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Read from the localized resources on every access; no change is ever raised for it.
        /// </summary>
        public string WindowTitle
        {
            get
            {
                return Resources.TimeSettingTitle;
            }
        }

    }
}
