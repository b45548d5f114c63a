/*
 * Connects a project Device to the watch library's IWatchableCommunication, so that watched
 * parameters can be read from and written to the device. Read maps each Watchable to its Parameter
 * and asks the device communication to update those parameters. It then sets or clears each
 * watch's error text, logs the values and broadcasts online, offline or conflict status through
 * the DevExpress Messenger. Write puts each value to write on a cloned parameter and shows value
 * errors and failed writes as UI notifications. It sends only valid parameters that have
 * communication settings. Equality and hashing rest only on the device Id taken at construction.
 */
using Configurer.CommonObjects.CommunicationClasses;
using Configurer.CommonObjects.ConfigurationClasses;
using Configurer.CommonObjects.ProjectClasses;
using FenleLix.Localization.Properties;
using DevExpress.Mvvm;
using DevExpress.Mvvm.Native;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using FenleLix.Messages;
using FenleLix.ViewModels;
using Jalmenex.Common.Tools.Logging;
using WatchCommonAccessLibrary;
using Device = Configurer.CommonObjects.ProjectClasses.Device;

namespace FenleLix.Classes
{
    public class WatchCommunication : IWatchableCommunication, IEquatable<IWatchableCommunication>
    {
        private Device _device;
        /// <summary>
        /// Evaluated on each access, so later reads and writes use whatever DeviceCommunication the
        /// device holds at that moment.
        /// </summary>
        private IDeviceCommunication _communication => _device.DeviceCommunication;
        private INotificationService _notficationService;
        /// <summary>
        /// Copied from the device at construction and the sole basis of Equals and GetHashCode.
        /// </summary>
        public Guid Id { get; }

        public async Task Read(IEnumerable<IWatchable> watchables)
        {
            // Turned into an array once, so the catch blocks below can walk the same watches again
            // without re-enumerating the source.
            var readableWatchables = watchables as IWatchable[] ?? watchables.ToArray();
            try
            {
                try
                {
                    // Keyed by Parameter so that parameters in the read result can be mapped back
                    // to their Watchable; if two watches have an equal parameter, the later one
                    // wins.
                    var paramWatchMap = new Dictionary<Parameter, Watchable>();

                    // Entries that are not Watchable are left out of the request, yet they still
                    // get the read error text in the offline and conflict branches.
                    DevExpress.Mvvm.Native.LinqExtensions.ForEach(readableWatchables.OfType<Watchable>(), watch =>
                    {
                        paramWatchMap[watch.Parameter] = watch;
                    });

                    // Parameters without CommunicationParameters are filtered out before the
                    // request is made.
                    var readResult = await _communication.UpdateParameters(paramWatchMap.Keys.Where(param => param.CommunicationParameters != null));

                    foreach (var param in readResult.FailedParameters)
                    {
                        var watch = paramWatchMap[param];
                        // The error text is set later on the UI dispatcher, while the log entry is
                        // written at once with the current value, or an empty string if there is
                        // none.
                        Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            watch.ErrorMessage = Resources.ReadParameterError;
                        }));
                        JalmenexLogging.LogWatch(DateTime.Now.ToString(System.Globalization.CultureInfo.CurrentCulture), watch.Name, watch.Value?.ModelValue.ToString() ?? string.Empty, watch.Source);
                    }

                    foreach (var param in readResult.UpdatedParameters)
                    {
                        var watchable = paramWatchMap[param];
                        // On success the error is cleared directly on the calling thread, not
                        // through the dispatcher.
                        watchable.ErrorMessage = null;
                        JalmenexLogging.LogWatch(DateTime.Now.ToString(System.Globalization.CultureInfo.CurrentCulture), watchable.Name, watchable.Value.ModelValue.ToString(), watchable.Source);
                    }

                    // Getting here without an exception means the device answered, so it is
                    // reported online even if some parameters failed.
                    Messenger.Default.Send(new DeviceOnlineStatusChangeMessage(_communication.Address, true));
                }
                catch (AggregateException e)
                {
                    // The first inner exception is rethrown so the outer typed catches can handle
                    // offline and conflict cases; an AggregateException with no inner exceptions
                    // is only logged.
                    var readException = e.InnerExceptions.FirstOrDefault();
                    if (readException != null)
                    {
                        throw readException;
                    }
                    JalmenexLogging.LogDebugMessage(typeof(WatchCommunication), nameof(Read), "", e.Message, e.StackTrace);
                }
            }
            catch (Configurer.CommonObjects.Exceptions.DeviceOfflineException offline)
            {
                // Every watch gets the read error, and the address carried by the exception is
                // broadcast as offline.
                readableWatchables.ForEach(watch => watch.ErrorMessage = Resources.ReadParameterError);
                Messenger.Default.Send(new DeviceOnlineStatusChangeMessage(offline.DeviceAddress, false));
            }
            catch (Configurer.CommonObjects.Exceptions.DeviceConflictException conflict)
            {
                // Mx conflicts are handled like offline devices. Other conflicts flag the watches
                // and broadcast the conflicting device id, and the address is still marked online.
                if (conflict.IsMxDevice)
                {
                    readableWatchables.ForEach(watch => watch.ErrorMessage = Resources.ReadParameterError);
                    Messenger.Default.Send(new DeviceOnlineStatusChangeMessage(conflict.DeviceAddress, false));
                }
                else
                {
                    readableWatchables.ForEach(watch => watch.ErrorMessage = Resources.ReadParameterError);
                    Messenger.Default.Send(new DeviceConflictStatusChangeMessage(conflict.DeviceAddress, conflict.DeviceId));
                    Messenger.Default.Send(new DeviceOnlineStatusChangeMessage(conflict.DeviceAddress, true));
                }
            }
            catch (Exception ex)
            {
                // Any other failure leaves the error texts untouched, still reports the device
                // online and logs the names of all watches, one per line.
                Messenger.Default.Send(new DeviceOnlineStatusChangeMessage(_communication.Address, true));
                JalmenexLogging.LogErrorException(typeof(WatchCommunication), nameof(Read), string.Join(Environment.NewLine,
                    readableWatchables.Select(watch => watch.Name)), ex, "");
            }
        }

        public async Task Write(IEnumerable<IWatchable> watchables)
        {
            try
            {
                try
                {
                    // The value to write is assigned to the object returned by Clone rather than
                    // to watch.Parameter.
                    var paramsToWrite = watchables
                                        .OfType<Watchable>()
                                        .Select(watch =>
                                        {
                                            var clonedParameter = (Parameter)watch.Parameter.Clone();
                                            clonedParameter.Value = watch.ValueToWrite.ModelValue;
                                            return clonedParameter;
                                        })
                                        .Where(par => par != null)
                                        .ToList();

                    // Each parameter with a value error raises its own notification showing that
                    // parameter's error text; Invoke waits until the notification is created, but
                    // the ShowAsync task is not awaited.
                    foreach (var parameter in paramsToWrite.Where(par => par.IsValueError))
                    {
                        Application.Current.Dispatcher.Invoke(() =>
                            _notficationService.CreateCustomNotification(new NotificationViewModel(Resources.ValueChangeFailed, parameter.ErrorText)).ShowAsync());
                    }

                    // Only parameters that have communication settings and no value error are
                    // sent; if none remain, the method returns without contacting the device.
                    var paramsCorrect = paramsToWrite.Where(param => param.CommunicationParameters != null)
                        .Where(par => !par.IsValueError)
                        .ToList();
                    if (!paramsCorrect.Any())
                    {
                        return;
                    }
                    var writeResult = await _communication.WriteParameters(paramsCorrect);
                    // One notification is raised for each failed parameter, but each one shows the
                    // overall result message rather than anything about that parameter.
                    foreach (var parameter in writeResult.FailedParameters)
                    {
                        Application.Current.Dispatcher.Invoke(() =>
                            _notficationService.CreateCustomNotification(new NotificationViewModel(Resources.ValueChangeFailed, writeResult.Message)).ShowAsync());
                    }
                }
                catch (AggregateException e)
                {
                    // Lets the typed catches below handle the first inner exception; with no inner
                    // exceptions, First throws InvalidOperationException, which reaches the
                    // general catch.
                    throw e.InnerExceptions.First();
                }
            }
            catch (Configurer.CommonObjects.Exceptions.DeviceOfflineException offline)
            {
                // Write never reports the device online; status messages are sent only on offline
                // or conflict failures.
                Application.Current.Dispatcher.Invoke(() =>
                    _notficationService.CreateCustomNotification(new NotificationViewModel(Resources.ValueChangeFailed, Resources.NotificationDeviceOfflineMessage)).ShowAsync());
                Messenger.Default.Send(new DeviceOnlineStatusChangeMessage(offline.DeviceAddress, false));
            }
            catch (Configurer.CommonObjects.Exceptions.DeviceConflictException conflict)
            {
                // Mx conflicts show a mismatch notice with the application title inserted and mark
                // the device offline. Other conflicts show a conflict notice and broadcast the
                // device id without changing online status.
                if (conflict.IsMxDevice)
                {
                    Application.Current.Dispatcher.Invoke(() =>
                        _notficationService.CreateCustomNotification(new NotificationViewModel(Resources.ValueChangeFailed, string.Format(Resources.NotificationMismatchMessage, FenleLix.Brand.Properties.Resources.AppTitleMessageLowecase))).ShowAsync());
                    Messenger.Default.Send(new DeviceOnlineStatusChangeMessage(conflict.DeviceAddress, false));
                }
                else
                {
                    Application.Current.Dispatcher.Invoke(() =>
                        _notficationService.CreateCustomNotification(new NotificationViewModel(Resources.ValueChangeFailed, Resources.NotificationConflictMessage)).ShowAsync());
                    Messenger.Default.Send(new DeviceConflictStatusChangeMessage(conflict.DeviceAddress, conflict.DeviceId));
                }
            }
            catch (Exception ex)
            {
                // Other failures are only logged with the watch names, enumerating the input
                // again; the user gets no notification.
                JalmenexLogging.LogErrorException(typeof(WatchCommunication), nameof(Write), string.Join(Environment.NewLine,
                    watchables.Select(watch => watch.Name)), ex, "");
            }
        }

        /// <summary>
        /// The device object is kept rather than its communication, so each call uses the device's
        /// current DeviceCommunication.
        /// </summary>
        public WatchCommunication(Device device, INotificationService notficationService)
        {
            Id = device.Id;
            _device = device;
            _notficationService = notficationService;
        }

        public bool Equals(IWatchableCommunication other)
        {
            // Only another WatchCommunication can be equal; for null or any other
            // IWatchableCommunication the cast yields a null Guid? and the result is false.
            return Id.Equals((other as WatchCommunication)?.Id);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as IWatchableCommunication);
        }

        public override int GetHashCode()
        {
            // Consistent with Equals, because both rely only on Id.
            return Id.GetHashCode();
        }
    }
}
