/*
 * Lists the connection types allowed for the repository's device containers version: Default and
 * Version1 allow only SerialPort, and Version2 allows SerialPort and Ethernet.
 */
using System.Collections.Generic;
using ReplicationUtilite.DomainLayer;

namespace ReplicationUtilite.ApplicationLayer
{
	public class GetAllowedConnectionTypesService
	{
		private readonly IResourcesRepository _resourcesRepository;

	    public GetAllowedConnectionTypesService(IResourcesRepository resourcesRepository)
	    {
	        _resourcesRepository = resourcesRepository;
	    }

        public IEnumerable<ConnectionType> GetByContainersVersion()
		{
            switch (_resourcesRepository.GetDeviceContainersVersion())
            {
                case DeviceVersion.Default:
                    yield return ConnectionType.SerialPort;
					yield break;
                case DeviceVersion.Version1:
                    yield return ConnectionType.SerialPort;
					yield break;
                case DeviceVersion.Version2:
                    yield return ConnectionType.SerialPort;
                    yield return ConnectionType.Ethernet;
					yield break;
                default:
					// Because the method is an iterator, this exception is thrown only when the
					// sequence is enumerated, not when GetByContainersVersion is called.
					throw new System.NotSupportedException();
            }
		}
	}
}
