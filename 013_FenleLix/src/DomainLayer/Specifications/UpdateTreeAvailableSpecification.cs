using CommonMxCommunication.Communications;
using Configurer.CommonObjects.CommunicationClasses;

namespace FenleLix.DomainLayer.Specifications
{
    /// <summary>
    /// The parameter tree can be read again from the device only over the Mx protocol, whose
    /// devices hold their own tree.
    /// </summary>
    public class UpdateTreeAvailableSpecification
    {
        public bool IsSatisfied(IDeviceCommunication deviceCommunication)
        {
            return deviceCommunication is MxDeviceCommunication;
        }
    }
}
