namespace Adjustment.CommonCommunication.Services
{
    using System.Collections.Generic;

    using Configurer.CommonObjects.CommunicationClasses;
    using Configurer.CommonObjects.ConfigurationClasses;

    /// <summary>
    /// The parameters read to tell that a device answers and to learn its name, version and
    /// factory id.
    /// </summary>
    public class OnlineCheckService : IDeviceService
    {
        public OnlineCheckService(IEnumerable<Parameter> onlineCheckParameters)
        {
            OnlineCheckParameters = new List<Parameter>(onlineCheckParameters);
        }

        public string Name => nameof(OnlineCheckService);

        public IReadOnlyList<Parameter> OnlineCheckParameters { get; }
    }
}
