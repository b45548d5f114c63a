/*
 * A device service that gives protocol information as pairs of strings and builds a DataTable for
 * the given parameters.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Configurer.CommonObjects.CommunicationClasses;
using Configurer.CommonObjects.ConfigurationClasses;

namespace Configurer.CommonObjects.Services
{
    public interface IProtocolInfoService : IDeviceService
    {
        IReadOnlyList<Tuple<string, string>> ProtocolInformation { get; }

        DataTable CreateCommunicationTable(IEnumerable<Parameter> parameters);
    }
}
