using System.Collections.Generic;
using System.Linq;
using CommonMxCommunication.Communications;
using Configurer.CommonObjects.ConfigurationClasses;
using FenleLix.Localization.Properties;

namespace CommonMxCommunication.InfrastructureLayer.Details.Services
{
    /// <summary>
    /// Takes the user algorithm's name, group and number from the device parameters of those
    /// names; a device without them keeps what the communication holds.
    /// </summary>
    public class UpdateAlgorithmParametersService
    {
        public void Update(MxDeviceCommunication communication, IReadOnlyList<Parameter> parameters)
        {
            communication.AlgorithmName = GetValue(parameters, Resources.AlgorithmName) ?? communication.AlgorithmName;
            communication.AlgorithmGroup = GetValue(parameters, Resources.AlgorithmGroup) ?? communication.AlgorithmGroup;
            communication.AlgorithmNumber = GetValue(parameters, Resources.AlgorithmNumber) ?? communication.AlgorithmNumber;
        }

        private static string GetValue(IEnumerable<Parameter> parameters, string name)
        {
            return parameters.FirstOrDefault(parameter => parameter.Name == name)?.Value?.ToString();
        }
    }
}
