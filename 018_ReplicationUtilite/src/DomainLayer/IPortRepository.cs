using System.Collections.Generic;

namespace ReplicationUtilite.DomainLayer
{
    public interface IPortRepository
    {
        void Store(Port port);

        IEnumerable<Port> GetAll();

        Port GetByName(string name);
    }
}
