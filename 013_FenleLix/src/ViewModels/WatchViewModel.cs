/*
 * Adds device parameters to an IWatch as Watchable entries. Each device id gets one cached
 * WatchCommunication that all of that device's watchables share. Each entry is labelled with the
 * device name plus either its additional info or its address. Removing a device drops its cached
 * channel and removes watchables for all its parameter ids. Clear empties the watch but keeps the
 * cache.
 */
using DevExpress.Mvvm;
using DevExpress.Mvvm.DataAnnotations;
using DevExpress.Mvvm.POCO;
using FenleLix.Localization.Properties;
using FenleLix.Classes;
using FenleLix.Factories;
using System.Collections.Generic;
using System.Linq;
using System;
using Configurer.CommonObjects.ConfigurationClasses;
using Configurer.CommonObjects.ProjectClasses;
using WatchCommonAccessLibrary;

namespace FenleLix.ViewModels
{
    [POCOViewModel]
    public class WatchViewModel
    {
        public WatchViewModel(IWatch watch, Action showWatch)
        {
            _watch = watch;
            _showWatch = showWatch;
        }

        /// <summary>
        /// The cache is keyed by device id and holds one communication object per device, reused
        /// across additions.
        /// </summary>
        private readonly Dictionary<Guid, WatchCommunication> _deviceToWatch = new Dictionary<Guid, WatchCommunication>();
        private readonly IWatch _watch;
        private readonly Action _showWatch;
        private IServiceContainer _serviceContainer;

        /// <summary>
        /// Each get returns a new delegate. It adds the parameter, then invokes the show-watch
        /// callback supplied to the constructor.
        /// </summary>
        public Action<Parameter, Configurer.CommonObjects.ProjectClasses.Device> AddParameterAction
        {
            get
            {
                return (parameter, device) =>
                {
                    AddParameter(parameter, device);
                    _showWatch.Invoke();
                };
            }
        }

        public IServiceContainer ServiceContainer
        {
            get
            {
                return _serviceContainer ?? (_serviceContainer = new ServiceContainer(this));
            }
        }
        public virtual INotificationService NotificationService { get { return ServiceContainer.GetService<INotificationService>(); } }

        public void AddParameter(Parameter parameter, Configurer.CommonObjects.ProjectClasses.Device device)
        {
            // The channel is created on the first parameter of a device, using the notification
            // service resolved at that moment.
            if (!_deviceToWatch.ContainsKey(device.Id))
                _deviceToWatch.Add(device.Id, new WatchCommunication(device, NotificationService));

            // For example, an empty UserDeviceName, DeviceName "Meter", blank AdditionalInfo and
            // Address 5 give "Meter " + AddressTxt + ": 5".
            var deviceAdditionalName = string.IsNullOrWhiteSpace(device.DeviceCommunication.AdditionalInfo) ?
                                       Resources.AddressTxt + ": " + device.DeviceCommunication.Address :
                                       device.DeviceCommunication.AdditionalInfo;

            _watch.AddWatchable(new Watchable(parameter, GetDeviceName(device) + " " + deviceAdditionalName, _deviceToWatch[device.Id],
                                              new WatchTypeValueFactory()));
        }

        public void AddParameters(IEnumerable<Parameter> parameters, Configurer.CommonObjects.ProjectClasses.Device device)
        {
            if (!_deviceToWatch.ContainsKey(device.Id))
                _deviceToWatch.Add(device.Id, new WatchCommunication(device, NotificationService));

            var deviceAdditionalName = string.IsNullOrWhiteSpace(device.DeviceCommunication.AdditionalInfo) ?
                                       Resources.AddressTxt + ": " + device.DeviceCommunication.Address :
                                       device.DeviceCommunication.AdditionalInfo;

            // The label is computed once, but the Select is lazy, so the watchables are built when
            // AddRangeWatchables enumerates them.
            _watch.AddRangeWatchables(parameters.Select(parameter => new Watchable(parameter,
                                                                                   GetDeviceName(device) + " " +
                                                                                   deviceAdditionalName, _deviceToWatch[device.Id],
                                                                                   new WatchTypeValueFactory())));
        }

        /// <summary>
        /// The user-given name is used unless it is null or empty; a whitespace-only name still
        /// counts as set.
        /// </summary>
        private string GetDeviceName(Configurer.CommonObjects.ProjectClasses.Device device)
        {
            return string.IsNullOrEmpty(device.UserDeviceName) ? device.DeviceName : device.UserDeviceName;
        }

        public void RemoveDeviceParameters(Configurer.CommonObjects.ProjectClasses.Device device)
        {
            if (!_deviceToWatch.ContainsKey(device.Id))
                return;

            _deviceToWatch.Remove(device.Id);
            // Removal uses the ids of all the device's parameters, not just those added, and skips
            // devices with no cached channel.
            _watch.RemoveRangeWatchables(device.AllDeviceParameters.Select(par => par.Id));
        }

        /// <summary>
        /// The communication cache is kept, so a later AddParameter for the same device reuses its
        /// old channel.
        /// </summary>
        public void Clear()
        {
            _watch.Clear();
        }
    }
}
