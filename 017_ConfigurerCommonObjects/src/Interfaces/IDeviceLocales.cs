/*
 * Holds a device's name data: its locale codes, its full name, and a method to rename it.
 */
using System.Collections.Generic;

namespace Configurer.CommonObjects.Interfaces
{
    public interface IDeviceLocales
    {
        string Name { get; }
        string NoName { get; }
        IEnumerable<int> Locales { get; }
        string FullName { get; }

        void UpdateName(string newName);
    }
}
