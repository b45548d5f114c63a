/*
 * An ordered list of advanced info items, which can be appended to or replaced by index.
 */
using System.Collections.Generic;

namespace Configurer.CommonObjects.Interfaces
{
    public interface IDeviceAdvancedInfo
    {
        IReadOnlyList<IDeviceAdvancedInfoItem> Settings { get; }
        void AddItem(IDeviceAdvancedInfoItem item);
        void SetItem(int index, IDeviceAdvancedInfoItem item);
    }
}
