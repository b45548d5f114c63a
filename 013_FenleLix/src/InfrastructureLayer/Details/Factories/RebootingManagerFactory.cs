/*
 * Chooses a rebooting manager by the runtime type of the communication object; only
 * MxDeviceCommunication is supported.
 */
using CommonMxCommunication.Communications;
using CommonMxCommunication.Helpers;
using Configurer.CommonObjects.CommunicationClasses;
using Configurer.CommonObjects.Interfaces;
using System;

namespace FenleLix.InfrastructureLayer.Details.Factories
{
    public static class RebootingManagerFactory
    {
        public static IRebootingManager GetRebootingManager(IDeviceCommunication deviceCommunication)
        {
            switch (deviceCommunication)
            {
                case MxDeviceCommunication _:
                    return new RebootingManager();
                default:
                    // Any other type throws ArgumentOutOfRangeException, and so does null, because
                    // a type pattern never matches null.
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
}
