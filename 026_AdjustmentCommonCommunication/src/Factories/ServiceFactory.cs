/*
 * Builds the service dictionary handed to the device transport. On success it holds exactly one
 * entry: an online check service under the key OnlineCheckService, given the parameters it uses
 * for the check.
 */
namespace Adjustment.CommonCommunication.Factories
{
    using System;
    using System.Collections.Generic;

    using Adjustment.CommonCommunication.Services;

    using Configurer.CommonObjects.CommunicationClasses;
    using Configurer.CommonObjects.ConfigurationClasses;

    internal static class ServiceFactory
    {
        #region Methods

        /// <summary>
        /// метод создания сервисов для соединения
        /// </summary>
        /// <param name = "configurationProtocol">протокол нового устройства из конфигурации</param>
        /// <param name = "settings">параметры коммуникации</param>
        /// <returns></returns>
        internal static IReadOnlyDictionary<string, IDeviceService> CreateServices(
            string configurationProtocol, ICommunicationSettings settings)
        {
            var dict = new Dictionary<string, IDeviceService>();
            IEnumerable<Parameter> onlineParameters = new List<Parameter>();
            // Any name that contains MODBUS in any case, such as "Modbus RTU" or "modbus tcp", is
            // folded to one name. A null name throws NullReferenceException here.
            if (configurationProtocol.ToUpperInvariant().Contains("MODBUS"))
            {
                configurationProtocol = "Modbus";
            }
            // Names other than Modbus and the exact text "Jalmenex" match no case, so the online
            // check service gets an empty parameter list.
            switch (configurationProtocol)
            {
                case "Modbus":
                    onlineParameters = OnlineCheckParameterFactory.GetModbusParameter();
                    break;
                case "Jalmenex":
                    throw new NotImplementedException();
            }

            dict.Add("OnlineCheckService", new OnlineCheckService(onlineParameters));

            return dict;
        }

        #endregion
    }
}
