/*
 * An in-memory store of ports keyed by Name. Storing a port with an existing name replaces it,
 * GetByName returns null when the name is absent, and GetAll exposes the live dictionary values.
 */
using System.Collections.Generic;
using ReplicationUtilite.DomainLayer;

namespace ReplicationUtilite.InfrastructureLayer.Adapters
{
	internal sealed class PortRepository : IPortRepository
	{
	    private readonly Dictionary<string, Port> _ports = new Dictionary<string, Port>();

		public void Store(Port port)
		{
			_ports[port.Name] = port;
		}

		public IEnumerable<Port> GetAll()
		{
			return _ports.Values;
		}

		public Port GetByName(string name)
		{
			Port port;
			if (!_ports.TryGetValue(name, out port))
				return null;

			return port;
		}
	}
}
