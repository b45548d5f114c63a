/*
 * Contract for a target that accepts devices either one at a time or as a sequence.
 */
using System.Collections.Generic;
using Configurer.CommonObjects.ProjectClasses;

namespace FenleLix.ViewModels.AddDevicesViewModels
{
    public interface ICanAddDevices
    {
        void AddDevice(Device device);

        void AddDevices(IEnumerable<Device> devices);
    }
}
