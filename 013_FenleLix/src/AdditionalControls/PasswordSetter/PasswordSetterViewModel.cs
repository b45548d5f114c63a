/*
 * View model for a dialog that sets, changes or clears a password on a list of devices. The
 * constructor picks the titles depending on whether any device is already protected. The
 * NewPassword and PasswordChecker setters share one error string and recompute IsChangeAllowed,
 * and CurrentPassword drives IsResetAllowed. SetPassword and ResetPassword handle the devices one
 * at a time, sort failures into lists by exception type and broadcast online or conflict messages.
 * They then show one notification per non-empty list and close the window when at least one device
 * succeeded.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Policy;
using System.Text;
using System.Windows.Input;
using DevExpress.Mvvm;
using Jalmenex.Common.Tools.Crypto;
using Jalmenex.Common.Tools.Logging;
using FenleLix.Localization.Properties;
using Jalmenex.UI.Framework.ViewModels;
using FenleLix.ViewModels;
using Configurer.CommonObjects.CommunicationClasses;
using Configurer.CommonObjects.ConfigurationClasses;
using Configurer.CommonObjects.DeviceInfoClasses;
using Configurer.CommonObjects.Exceptions;
using Configurer.CommonObjects.ProjectClasses;
using Configurer.CommonObjects.Services;
using FenleLix.Messages;

namespace FenleLix.AdditionalControls.PasswordSetter
{
    public class PasswordSetterViewModel : Jalmenex.UI.Framework.ViewModels.ViewModelBase, IDataErrorInfo
    {
        private readonly System.Windows.Window _window;
        private string _newPassword;
        private string _passwordChecker;
        private bool _isChangeAllowed;
        private string _currentChecker;
        private bool _isResetAllowed;
        private string _error;
        /// <summary>
        /// Passed as the old password in every UpdatePassword call from SetPassword; it starts
        /// empty, not null.
        /// </summary>
        public string OldPassword { get; set; } = "";

        /// <summary>
        /// Fills one sample device and the create titles, but creates no commands and leaves
        /// _window null.
        /// </summary>
        public PasswordSetterViewModel()
        {
            IsProtected = false;
            Devices = new List<Device>()
            {
                new Device(null,null,"MX210-8A (1322132321)",null)
            };
            Title = Resources.PasswordCreateTxt;
            ChangeButtonTitle = Resources.CreateTxt;
            NewPasswordTitle = Resources.PasswordCreateTxt;
        }

        /// <summary>
        /// Resolved through GetService on each access rather than cached.
        /// </summary>
        private INotificationService NotificationService => GetService<INotificationService>();

        public PasswordSetterViewModel(IReadOnlyList<Device> devices, System.Windows.Window window)
        {
            // One protected device is enough to switch the whole dialog into change mode.
            IsProtected = devices.Any(dev => dev.IsPasswordProtected);
            Devices = devices;
            _window = window;
            SetPasswordCommand = new CommandBase(SetPassword);
            ResetPasswordCommand = new CommandBase(ResetPassword);

            if (IsProtected)
            {
                Title = Resources.PasswordChangeTxt;
                ChangeButtonTitle = Resources.PasswordChangeTxt;
                NewPasswordTitle = Resources.PasswordNewTxt;
            }
            else
            {
                Title = Resources.PasswordCreateTxt;
                ChangeButtonTitle = Resources.PasswordCreateTxt;
                NewPasswordTitle = Resources.PasswordDeviseTxt;
            }
        }

        /// <summary>
        /// Disables both commands while it runs. It awaits each device before moving to the next,
        /// so a slow or timing-out device delays the rest. Both flags are set back to true at the
        /// end whatever the outcome, and the window stays open if no device succeeded.
        /// </summary>
        private async void SetPassword()
        {
            IsChangeAllowed = false;
            IsResetAllowed = false;
            var cryptoService = new CryptoService();
            // The hash is computed once from NewPassword and then stored on every device that
            // accepts the update.
            var hash = cryptoService.GenerateHash(NewPassword);

            List<string> offlineDevices = new List<string>();
            List<string> timeOutDevices = new List<string>();
            List<string> cryptographicErrorDevices = new List<string>();
            List<string> passwordNotSupportedDevices = new List<string>();
            List<string> unknownErrorDevices = new List<string>();
            List<string> successfulDevices = new List<string>();

            foreach (var device in Devices)
            {
                try
                {
                    var passwordService =
                        device.DeviceCommunication.GetService<IPasswordService>();

                    // A device without a password service lands in no list, so no notification
                    // mentions it.
                    if (passwordService == null)
                        continue;

                    await passwordService.UpdatePassword(NewPassword, OldPassword);

                    // Key is set only after UpdatePassword returns without throwing.
                    device.Key = hash;

                    // A successful exchange shows the device answered, so a device marked offline
                    // is announced as online again.
                    if (!device.IsDeviceOnline)
                    {
                        Messenger.Default.Send(new DeviceOnlineStatusChangeMessage(device.DeviceCommunication.Address,true));
                    }

                    // Each entry has the form "DeviceName AdditionalInfo" and is later listed by
                    // AppendDevicesNames.
                    successfulDevices.Add(device.DeviceName + " " + device.DeviceCommunication.AdditionalInfo);
                }
                catch (DeviceConflictException e)
                {
                    // A conflict flagged IsMxDevice is reported as offline. Any other conflict
                    // only broadcasts a conflict message (plus online if needed) and joins no
                    // list, so no notification names it.
                    if (e.IsMxDevice)
                    {
                        offlineDevices.Add(device.DeviceName + " " + device.DeviceCommunication.AdditionalInfo);
                        Messenger.Default.Send(new DeviceOnlineStatusChangeMessage(device.DeviceCommunication.Address, false));
                    }
                    else
                    {
                        Messenger.Default.Send(new DeviceConflictStatusChangeMessage(device.DeviceCommunication.Address, device.Id));
                        if (!device.IsDeviceOnline)
                            Messenger.Default.Send(new DeviceOnlineStatusChangeMessage(device.DeviceCommunication.Address, true));
                    }
                }
                catch (DeviceOfflineException e)
                {
                    // The inner exception message is logged only when one is present; the offline
                    // entry is added either way.
                    offlineDevices.Add(device.DeviceName + " " + device.DeviceCommunication.AdditionalInfo);
                    Messenger.Default.Send(new DeviceOnlineStatusChangeMessage(device.DeviceCommunication.Address, false));

                    if (e.InnerException != null)
                        JalmenexLogging.LogErrorMessage(typeof(PasswordSetterViewModel), "SetPassword",
                            string.Empty, e.InnerException.Message);
                }
                catch (NotSupportedException e)
                {
                    passwordNotSupportedDevices.Add(device.DeviceName + " " + device.DeviceCommunication.AdditionalInfo);
                }
                catch (TimeoutException e)
                {
                    timeOutDevices.Add(device.DeviceName + " " + device.DeviceCommunication.AdditionalInfo);
                }
                catch (CryptographicException e)
                {
                    cryptographicErrorDevices.Add(device.DeviceName + " " + device.DeviceCommunication.AdditionalInfo);
                }
                catch (ArgumentException e)
                {
                    // Logs a fixed resource text rather than the exception, then counts the device
                    // as an unknown error.
                    JalmenexLogging.LogErrorMessage(typeof(PasswordSetterViewModel), "SetPassword", 
                        string.Empty, Resources.PasswordApplyingError);

                    unknownErrorDevices.Add(device.DeviceName + " " + device.DeviceCommunication.AdditionalInfo);
                }
                catch (Exception e)
                {
                    unknownErrorDevices.Add(device.DeviceName + " " + device.DeviceCommunication.AdditionalInfo);
                }
            }
            // Each non-empty list yields its own notification, in a fixed order: offline, timeout,
            // not supported, crypto, unknown, success. For example, with three devices, one
            // offline and two accepted, two notifications appear and then the window closes.
            // Headers depend on IsProtected.
            if (offlineDevices.Any())
            {
                if(IsProtected)
                    ShowNotification(false, Resources.PasswordChangeError, Resources.PasswordChangeNotificationOffline + "\n" + AppendDevicesNames(offlineDevices));
                else
                    ShowNotification(false, Resources.PasswordNotCreated, Resources.PasswordCreateNotificationOffline+"\n"+AppendDevicesNames(offlineDevices));
            }
            if (timeOutDevices.Any())
            {
                if(IsProtected)
                    ShowNotification(false, Resources.PasswordChangeError, Resources.PasswordChangeNotificationTimeout + "\n" + AppendDevicesNames(timeOutDevices));
                else
                    ShowNotification(false, Resources.PasswordNotCreated, Resources.PasswordCreateNotificationTimeout+"\n"+AppendDevicesNames(timeOutDevices));
            }

            if (passwordNotSupportedDevices.Any())
            {
                if (IsProtected)
                    ShowNotification(false, Resources.PasswordChangeError,
                        Resources.PasswordCreateNotificationNotSupported + "\n" +
                        AppendDevicesNames(passwordNotSupportedDevices));
                else
                    ShowNotification(false, Resources.PasswordNotCreated,
                        Resources.PasswordChangeNotificationNotSupported + "\n" +
                        AppendDevicesNames(passwordNotSupportedDevices));
            }
            if (cryptographicErrorDevices.Any())
            {
                if(IsProtected)
                    ShowNotification(false, Resources.PasswordChangeError, Resources.PasswordCreateNotificationUnknown+"\n"+AppendDevicesNames(cryptographicErrorDevices));
                else
                    ShowNotification(false, Resources.PasswordNotCreated, Resources.PasswordChangeNotificationCrypto+"\n"+AppendDevicesNames(cryptographicErrorDevices));
            }
            if (unknownErrorDevices.Any())
            {
                if (IsProtected)
                    ShowNotification(false, Resources.PasswordChangeError, Resources.PasswordCreateNotificationUnknown+"\n"+AppendDevicesNames(unknownErrorDevices));
                else
                    ShowNotification(false, Resources.PasswordNotCreated, Resources.PasswordChangeNotificationUnknown+"\n"+AppendDevicesNames(unknownErrorDevices));
            }

            // Any single success closes the window, even if other devices failed and were reported
            // above.
            if (successfulDevices.Any())
            {
                if(IsProtected)
                    ShowNotification(true, Resources.PasswordChangedTxt, Resources.NotificationDevicesPasswordChangedMessage+"\n"+AppendDevicesNames(successfulDevices));
                else
                    ShowNotification(true, Resources.PasswordDevicesProtected, Resources.NotificationDevicesPasswordWrittenMessage+"\n"+AppendDevicesNames(successfulDevices));
                _window.Close();
            }

            IsChangeAllowed = true;
            IsResetAllowed = true;
        }

        /// <summary>
        /// Clears the password by sending an empty new password together with CurrentPassword as
        /// proof. There is no CryptographicException branch here, so that exception falls into the
        /// unknown-error list.
        /// </summary>
        private async void ResetPassword()
        {
            IsChangeAllowed = false;
            IsResetAllowed = false;
            List<string> offlineDevices = new List<string>();
            List<string> timeOutDevices = new List<string>();
            List<string> passwordNotSupportedDevices = new List<string>();
            List<string> unknownErrorDevices = new List<string>();
            List<string> currentPasswordErrorDevices = new List<string>();
            List<string> successfulDevices = new List<string>();

            foreach (var device in Devices)
            {
                try
                {
                    var passwordService =
                        device.DeviceCommunication.GetService<IPasswordService>();

                    if (passwordService == null)
                        continue;

                    // An empty string as the new password is what requests removal.
                    await passwordService.UpdatePassword("", CurrentPassword);

                    // A null Key marks the device as no longer protected on the application side.
                    device.Key = null;

                    if (!device.IsDeviceOnline)
                    {
                        Messenger.Default.Send(new DeviceOnlineStatusChangeMessage(device.DeviceCommunication.Address, true));
                    }

                    successfulDevices.Add(device.DeviceName + " " + device.DeviceCommunication.AdditionalInfo);

                }
                catch (DeviceConflictException e)
                {
                    if (e.IsMxDevice)
                    {
                        offlineDevices.Add(device.DeviceName + " " + device.DeviceCommunication.AdditionalInfo);
                        Messenger.Default.Send(new DeviceOnlineStatusChangeMessage(device.DeviceCommunication.Address, false));
                    }
                    else
                    {
                        Messenger.Default.Send(new DeviceConflictStatusChangeMessage(device.DeviceCommunication.Address, device.Id));
                        if (!device.IsDeviceOnline)
                            Messenger.Default.Send(new DeviceOnlineStatusChangeMessage(device.DeviceCommunication.Address, true));
                    }
                }
                catch (DeviceOfflineException e)
                {
                    offlineDevices.Add(device.DeviceName + " " + device.DeviceCommunication.AdditionalInfo);
                    Messenger.Default.Send(new DeviceOnlineStatusChangeMessage(device.DeviceCommunication.Address, false));

                    if (e.InnerException != null)
                        JalmenexLogging.LogErrorMessage(typeof(PasswordSetterViewModel), "ResetPassword",
                            string.Empty, e.InnerException.Message);
                }
                catch (NotSupportedException e)
                {
                    passwordNotSupportedDevices.Add(device.DeviceName + " " + device.DeviceCommunication.AdditionalInfo);
                }
                catch (TimeoutException e)
                {
                    timeOutDevices.Add(device.DeviceName + " " + device.DeviceCommunication.AdditionalInfo);
                }
                catch (ArgumentException e)
                {
                    // Here an ArgumentException is read as a wrong current password, unlike
                    // SetPassword, where it counts as unknown.
                    JalmenexLogging.LogErrorMessage(typeof(PasswordSetterViewModel), "ResetPassword",
                        string.Empty, Resources.PasswordResetErrorWrongCurrentPassword);

                    currentPasswordErrorDevices.Add(device.DeviceName + " " + device.DeviceCommunication.AdditionalInfo);
                }
                catch (Exception e)
                {
                    unknownErrorDevices.Add(device.DeviceName + " " + device.DeviceCommunication.AdditionalInfo);
                }
            }

            // Reset notifications add a DevicesList line between the message and the names; the
            // order is offline, timeout, not supported, wrong password, unknown, success.
            if (offlineDevices.Any())
            {
                ShowNotification(false, Resources.PasswordResetErrorTxt, 
                    Resources.PasswordResetErrorDeviceOffline+"\n"+Resources.DevicesList+"\n"+AppendDevicesNames(offlineDevices));
            }

            if (timeOutDevices.Any())
            {
                ShowNotification(false, Resources.PasswordResetErrorTxt,
                    Resources.PasswordResetErrorTimeout + "\n" + Resources.DevicesList + "\n" + AppendDevicesNames(timeOutDevices));
            }
            if (passwordNotSupportedDevices.Any())
            {
                ShowNotification(false, Resources.PasswordResetErrorTxt,
                    Resources.PasswordResetErrorNotSupported + "\n" + Resources.DevicesList + "\n" +
                    AppendDevicesNames(passwordNotSupportedDevices));
            }

            if (currentPasswordErrorDevices.Any())
            {
                ShowNotification(false, Resources.PasswordResetErrorTxt,
                    Resources.PasswordResetErrorWrongCurrentPassword+"\n" + Resources.DevicesList+"\n" + 
                    AppendDevicesNames(currentPasswordErrorDevices));
            }

            if (unknownErrorDevices.Any())
            {
                ShowNotification(false, Resources.PasswordResetErrorTxt, 
                    Resources.PasswordResetUnknownError + "\n" + Resources.DevicesList+"\n" + AppendDevicesNames(unknownErrorDevices));
            }

            if (successfulDevices.Any())
            {
                ShowNotification(true, Resources.PasswordResetTxt, 
                    Resources.NotificationDevicesPasswordResetMessage+"\n"+AppendDevicesNames(successfulDevices));
                _window.Close();
            }
            IsChangeAllowed = true;
            IsResetAllowed = true;
        }

        private void ShowNotification(bool isPositive, string header, string message)
        {
            // Creation runs on the window's dispatcher thread and Invoke waits only for that call;
            // the task returned by ShowAsync is not awaited.
            _window.Dispatcher.Invoke(() => NotificationService.CreateCustomNotification(new NotificationViewModel(header, message, isPositive)).ShowAsync());
        }

        /// <summary>
        /// Prefixes each name with "- " and ends each with a line break; ["A 1", "B 2"] gives "- A
        /// 1" and "- B 2" on separate lines, and an empty input gives an empty string.
        /// </summary>
        private string AppendDevicesNames(IEnumerable<string> devices)
        {
            var stringBuilder = new StringBuilder();
            foreach (var device in devices)
            {
                stringBuilder.AppendLine("- " + device);
            }

            return stringBuilder.ToString();
        }

        public bool IsProtected { get; }

        public IReadOnlyList<Device> Devices { get; }

        public string NewPassword
        {
            get => _newPassword;
            set
            {
                _newPassword = value;
                // The mismatch text is written into the shared _error that the IDataErrorInfo
                // members return.
                if (value != PasswordChecker)
                {
                    _error = Resources.PasswordMatchError;
                }
                else
                {
                    _error = string.Empty;
                }
                // Raising a change for PasswordChecker makes its bound box re-read the error. This
                // is skipped while that box is empty, so it is not marked before the user types in
                // it.
                if (!string.IsNullOrEmpty(PasswordChecker))
                    RaisePropertyChanged(() => PasswordChecker);
                CanChangeVerify();
            }
        }

        public string PasswordChecker
        {
            get => _passwordChecker;
            set
            {
                _passwordChecker = value;
                // No change notification is raised here; only IsChangeAllowed may notify through
                // CanChangeVerify.
                if (value != NewPassword)
                {
                    _error = Resources.PasswordMatchError;
                }
                else
                {
                    _error = string.Empty;
                }
                 CanChangeVerify();
            }
        }

        private void CanChangeVerify()
        {
            // Both entries must match and be non-empty: "abc"/"abc" gives true, while ""/"" and
            // null/null give false.
            IsChangeAllowed = NewPassword == PasswordChecker && !string.IsNullOrEmpty(NewPassword);
        }

        /// <summary>
        /// Read from the first device's password service only; it falls back to 0 when the list is
        /// empty or that device has no password service.
        /// </summary>
        public int PasswordMaxLength => Devices.FirstOrDefault()?.DeviceCommunication
            .GetService<IPasswordService>()?.MaxPasswordLength ?? 0;

        public bool IsChangeAllowed
        {
            get => _isChangeAllowed;
            set
            {
                // Notifies only on a real change, so the repeated false/true toggles in the
                // commands do not raise redundant events.
                if (value == _isChangeAllowed)
                    return;
                _isChangeAllowed = value;
                RaisePropertyChanged(() => IsChangeAllowed);
            }
        }

        public string CurrentPassword
        {
            get => _currentChecker;
            set
            {
                // Each set recomputes IsResetAllowed, which is true for any non-empty value.
                _currentChecker = value;
                CanResetVerify();
            }
        }

        public bool IsResetAllowed
        {
            get => _isResetAllowed;
            set
            {
                if (value == _isResetAllowed)
                    return;
                _isResetAllowed = value;
                RaisePropertyChanged(() => IsResetAllowed);
            }
        }

        private void CanResetVerify()
        {
            IsResetAllowed = !string.IsNullOrEmpty(CurrentPassword);
        }

        public bool IsPasswordSettingEnabled { get; private set; } = false;


        public ICommand SetPasswordCommand { get; private set; }
        public ICommand ResetPasswordCommand { get; private set; }


        /// <summary>
        /// Every column name gets the same _error, so whichever bound property asks sees the
        /// current mismatch message.
        /// </summary>
        public string this[string columnName] => _error;

        public string Error => _error;

        /// <summary>
        /// Set only in the constructors, from the IsProtected choice.
        /// </summary>
        public string Title { get; private set; }
        public string ChangeButtonTitle { get; private set; }
        public string NewPasswordTitle { get; private set; }
    }
}
