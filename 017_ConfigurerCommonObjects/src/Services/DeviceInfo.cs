/*
 * Immutable holder for rows of three strings: a required main list plus an optional additional
 * list and its title. Both optional values are null when omitted, so readers must handle null.
 */
using System;
using System.Collections.Generic;

namespace Configurer.CommonObjects.Services
{
    public class DeviceInfo
    {
        public DeviceInfo(IReadOnlyList<Tuple<string, string, string>> mainInfo, IReadOnlyList<Tuple<string, string, string>> additionalInfo = null, string additionalInfoTitle = null)
        {
            MainInfo = mainInfo;
            AdditionalInfo = additionalInfo;
            AdditionalInfoTitle = additionalInfoTitle;
        }

        public IReadOnlyList<Tuple<string, string, string>> MainInfo { get; }

        public IReadOnlyList<Tuple<string, string, string>> AdditionalInfo { get; }

        public string AdditionalInfoTitle { get; }
    }
}
