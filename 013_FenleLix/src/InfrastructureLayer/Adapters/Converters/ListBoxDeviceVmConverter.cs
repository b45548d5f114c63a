/*
 * Converts between the observable collection of device view models and a plain List<object> in
 * both directions, copying items one by one and mapping null to an empty collection.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using Jalmenex.UI.Framework.Converters;
using FenleLix.ViewModels;

namespace FenleLix.InfrastructureLayer.Adapters.Converters
{
    public class ListBoxDeviceVmConverter : BaseMarkupCoverter<ListBoxDeviceVmConverter>
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var devices = new List<object>();
            if (value == null) return devices;

            // The value must be an ObservableCollection<DeviceViewModel>; its items are added in
            // order to a new list, so later changes to the source collection do not show up in the
            // result.
            foreach (DeviceViewModel value_item in (ObservableCollection<DeviceViewModel>)value)
            {
                devices.Add(value_item);
            }
            return devices;
        }

        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var value_ = (List<object>) value; 
            var devices = new ObservableCollection<DeviceViewModel>();

            // Casting null succeeds, so this check is still reached and returns an empty
            // collection instead of null.
            if (value == null) return devices;

            foreach (DeviceViewModel device in value_)
            {
                devices.Add(device);
            }
            return devices;
        }
    }
}
