/*
 * Exposes what plugins see of the hosting application: the current project and the available
 * communications.
 */
using Configurer.CommonObjects.CommunicationClasses;
using Configurer.CommonObjects.ProjectClasses;
using System.Collections.Generic;

namespace Configurer.CommonObjects.Host
{
    public interface IHost
    {
        Project Project { get; set; }

        IEnumerable<ICommunication> Communications { get; }
    }
}
