using System.Collections.Generic;
using System.Linq;
using Configurer.CommonObjects.ConfigurationClasses;
using DevExpress.Mvvm.POCO;
using FenleLix.Localization.Properties;

namespace FenleLix.ViewModels
{
    /// <summary>
    /// Puts back the factory value of every writable parameter of the devices, taken from the
    /// parameter's default-value attribute; the changed values are then written as any edit is.
    /// </summary>
    public class FactoryDefaultViewModel
    {
        private readonly IReadOnlyList<DeviceViewModel> _devices;

        public FactoryDefaultViewModel(IReadOnlyList<DeviceViewModel> devices)
        {
            _devices = devices;
        }

        public static FactoryDefaultViewModel Create(IReadOnlyList<DeviceViewModel> devices)
        {
            return ViewModelSource.Create(() => new FactoryDefaultViewModel(devices));
        }

        public void SetDefault()
        {
            foreach (var parameter in _devices.SelectMany(device => device.Device.AllDeviceParameters))
            {
                if (parameter.AccessRights != AccessRights.ReadWrite && parameter.AccessRights != AccessRights.Write)
                    continue;
                var defaultValue = parameter.Attributes.FirstOrDefault(attribute => attribute.Name == Resources.ConfigurationProtocol_DefaultValueModificator);
                if (defaultValue != null)
                    parameter.Value = defaultValue.Value;
            }
        }
    }
}
