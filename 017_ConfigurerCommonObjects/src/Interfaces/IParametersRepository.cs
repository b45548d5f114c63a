/*
 * Looks up a parameter communication by id and maps a parameter communication back to its
 * Parameter.
 */
using Configurer.CommonObjects.CommunicationClasses;
using Configurer.CommonObjects.ConfigurationClasses;

namespace Configurer.CommonObjects.Interfaces
{
    public interface IParametersRepository
    {
        IParametersCommunication GetParameterCommunicationById(object id);
        Parameter GetParameterByCommunication(IParametersCommunication communication);
    }
}
