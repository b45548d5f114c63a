/*
 * Snapshots a device's parameters into a Clipboard of clones keyed by the device Id, so they can
 * be looked up later.
 */
using System;
using System.Collections.Generic;
using Configurer.CommonObjects.ProjectClasses;

namespace Configurer.CommonObjects.ConfigurationClasses
{
    public class DeviceBackuper
    {
        private Dictionary<Guid, Clipboard> BackupedDevices { get; }

        public DeviceBackuper()
        {
            BackupedDevices = new Dictionary<Guid, Clipboard>();
        }

        public bool Contains(Guid deviceGuid)
        {
           return BackupedDevices.ContainsKey(deviceGuid);
        }

        public void AddDevice(Device device)
        {
            Clipboard devParams = new Clipboard();
            foreach (var parameter in device.AllDeviceParameters)
            {
                devParams.Add(parameter);
            }
            // Dictionary.Add throws ArgumentException if this device Id was already backed up.
            BackupedDevices.Add(device.Id, devParams);
        }

        public Clipboard GetBackupedDevice(Guid deviceGuid)
        {
            // Unknown ids give null rather than throwing.
            if (!Contains(deviceGuid)) return null;

            return BackupedDevices[deviceGuid];
        }
    }
}
