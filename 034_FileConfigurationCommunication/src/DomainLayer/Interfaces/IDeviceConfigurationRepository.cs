/*
 * Id-keyed storage of device configurations; the caching loader checks Contains before calling
 * LoadById or Store.
 */
using System;
using Jalmenex.CommonConfiguration;

namespace FileConfigurationCommunication.DomainLayer.Interfaces
{
    internal interface IDeviceConfigurationRepository
    {
        void Store(DeviceConfiguration deviceConfiguration);

        DeviceConfiguration LoadById(Guid id);

        bool Contains(Guid id);
    }
}
