/*
 * Loads the ids already reported from a JSON file, sends one analytics event for each device whose
 * id is not yet in it, then writes the grown list back. Ids are stored as the text form of each
 * device's Id.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Configurer.CommonObjects.ProjectClasses;
using FenleLix.ApplicationLayer.Analytics;
using Jalmenex.Common.Tools.Serialization;
using Jalmenex.Configuration;

namespace FenleLix.Classes
{
    /// <summary>
    /// Reports each device to the usage analytics once: the ids of the devices already reported
    /// are kept in <see cref="Default.ProcessedDevicesAnalyticsPath"/>.
    /// </summary>
    public class DeviceAnalyticsProcessor
    {
        public async Task ProcessAnalyticsForDevicesAsync(IEnumerable<Device> devices)
        {
            var path = Default.ProcessedDevicesAnalyticsPath;
            // A missing file means nothing has been reported yet, so an empty list is used.
            var processed = File.Exists(path)
                ? (ProcessedDevices)Serialization.DeserializeJson(File.ReadAllText(path, Encoding.UTF8), typeof(ProcessedDevices))
                : new ProcessedDevices();

            var newDevices = devices.Where(device => !processed.DevicesIds.Contains(device.Id.ToString())).ToList();
            // Returning here skips rewriting the file when there is nothing new.
            if (!newDevices.Any())
                return;

            foreach (var device in newDevices)
            {
                await AnalyticsFacade.Instance.SendEventAsync("Device", device.DeviceName);
                // An id is added only after its event has been awaited; if a send throws, the file
                // is not written and those devices are sent again next time.
                processed.DevicesIds.Add(device.Id.ToString());
            }

            // The folder may not exist on the first write.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, Serialization.SerializeJson(processed), Encoding.UTF8);
        }
    }
}
