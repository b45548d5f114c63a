/*
 * Supplies the shared range fields and the catalogue lookup used by the archive period and volume
 * setting view models.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Configurer.CommonObjects.ConfigurationClasses;

namespace FenleLix.ViewModels.ArchiveViewModels
{
    public class BaseArchiveSetting
    {
        public ulong Min { get; set; }
        public ulong Max { get; set; }

        internal ParameterCatalogue GetArchiveCatalog(IReadOnlyList<Parameter> allDeviceParameters)
        {
            // Masking off the low byte and shifting right by 8 matches parent Ids 0x9F00 to
            // 0x9FFF. For example, 0x9F05 becomes 0x9F00, then 0x9F. The method returns the first
            // match's parent, or null when none matches.
            return allDeviceParameters.Where(deviceParameter =>
                (Convert.ToInt32(deviceParameter.Parent.Id) & 0xFFFFFF00) >> 8 == 0x9f).Select(deviceParameter => deviceParameter.Parent).FirstOrDefault();
        }
    }
}
