/*
 * Decides which services a parsed Mx device offers and registers them in the communication's
 * AvailableServices. ServiceAnalysys first adds the device matching service from the serializer
 * extension. It then feeds outermost calibration containers into a calibration container service
 * that is already registered. Next it derives per-sensor-type enum choices from enum parameters
 * whose register matches the serializer's sensor-type table. Last, it sets the password,
 * calibration and read-write services, plus archive, gateway and sniffer services when such
 * containers exist. Without the extension object, only that last step has any effect.
 */
using System.Linq;
using Adjustment.CommonMxCommunication.ExtensionMethods;
using Adjustment.CommonMxCommunication.Interfaces;
using Adjustment.CommonMxCommunication.Services;
using CalibrationUtilityTool.CommonObject;
using Configurer.CommonObjects.CommunicationClasses;
using CalibrationUtilityTool.CommonObject.Services;
using CommonMxCommunication.Converters;
using MxDeviceCommunication = CommonMxCommunication.Communications.MxDeviceCommunication;
using static CommonMxCommunication.ExtensionMethods.NodePropertyExtensions;
using CalibrationUtilityTool.CommonObject.Type;
using Configurer.CommonObjects.ValueTypes;
using System.Collections.Generic;
using Jalmenex.Common.Tools.Logging;
using CommonMxCommunication.DeviceStructs;
using Adjustment.CommonMxCommunication.DeviceStructs;
using Configurer.CommonObjects.DeviceInfoClasses;
using Configurer.CommonObjects.Services;
using CommonMxCommunication.Services;
using ValueTypes = CommonMxCommunication.DeviceStructs.ValueTypes;

namespace Adjustment.CommonMxCommunication.Strategies
{
    public class DeviceFunctionAnalystVersion1: IDeviceFunctionAnalyst
    {
        private readonly IEnumerable<int> _availableCalibContainerIds;
        private readonly DeviceCommunicationExtension _ext;
        public DeviceFunctionAnalystVersion1(object addition)
        {
            _ext = addition as DeviceCommunicationExtension;
            // With no extension or serializer, the ID list is empty and no calibration containers
            // are found, and ServiceAnalysys registers no matching service.
            _availableCalibContainerIds = _ext?.Serializer?.GetAvailableCalibContainerIds() ??
                                          new List<int>();
        }

        public void ServiceAnalysys(MxProtocolDevice device, MxDeviceCommunication communication, List<AdditionalStatus> statuses = null)
        {
            // An existing matching service is kept; the slot is filled only when it is absent.
            if (_ext?.Serializer != null && !communication.AvailableServices.ContainsKey(nameof(IDevMatchingService)))
            {
                communication.AvailableServices[nameof(IDevMatchingService)] = _ext.Serializer.GetDevMatchService();
            }

            var sensTypInfDict = _ext?.Serializer?.GetDevTypeSensorReg() ?? new Dictionary<int, SensRangeInf>();

            // Each folder gets its own try, so a bad node or a missing calibration container
            // service is logged and the loop moves on.
            foreach (var node in device.AllNodesFlatten.Where(node => node.IsFolder))
            {
                try
                {
                    // Only the outermost occurrence of a container ID is registered; nested copies
                    // are skipped. The cast needs the calibration container service to be
                    // registered already; otherwise the lookup throws and the catch below logs it.
                    if (_availableCalibContainerIds.Contains(node.Property.FullValue) && 
                        IsRootContainer(node.Parent, node.Property.FullValue))
                    {
                        ((ICalibrationContainerService) communication.AvailableServices[
                                nameof(ICalibrationContainerService)])
                            .AddContainer(node);
                        JalmenexLogging.LogTraceMessage(typeof(DeviceFunctionAnalystVersion1), 
                            "ServiceAnalysys", 
                            ExtensionContainer.ContainerIdToString(node.Property.FullValue) + 
                            " - " + node.Name, "В устройстве найден контейнер", "");
                    }
                }
                catch (System.Exception e)
                {
                    JalmenexLogging.LogInfoException(typeof(DeviceFunctionAnalystVersion1),
                        "ServiceAnalysys", node?.Name,e);
                }

            }

            var dictBytElCount = new Dictionary<int, IReadOnlyList<Enum>>();

            foreach (var node in device.AllNodesFlatten
                .Where(node => !node.IsFolder && node.Property.ValueType == ValueTypes.Enum))
            {
                try
                {
                    // Only enum parameters whose register address appears in the sensor-type table
                    // go further.
                    var regAddr = node.GetRegisterAddress();
                    if (!sensTypInfDict.Any(e => e.Value.Reg == regAddr))
                    {
                        continue;
                    }

                    var enumConvertr = new EnumConverter(node,
                        global::CommonMxCommunication.DeviceStructs.ContainerStringCollection.Strings);
                    // The all-zero buffer is converted only to get an EnumValue listing every
                    // possible choice; the converted value is not used.
                    var eValue = enumConvertr.Convert(new byte[node.Property.EnumLength()]) as EnumValue; 

                    foreach (var sensTyp in sensTypInfDict.Where(e => e.Value.Reg == regAddr))
                    {
                        // Device enum values are shifted down by one to match the zero-based
                        // Range. For example, choices 1, 2, 3 with Range {0, 2} give Enums valued
                        // 0 and 2. If several nodes map to one sensor key, the last one processed
                        // replaces the list.
                        var lst =
                            eValue.ElementPossibleValues
                                .Where(ep => sensTyp.Value.Range.Contains(ep.Value - 1))
                                .Select(ep => new Enum(ep.Title, ep.Value - 1)).ToList();

                        if (dictBytElCount.ContainsKey(sensTyp.Key))
                        {
                            dictBytElCount[sensTyp.Key] = lst.AsReadOnly();
                        }
                        else
                        {
                            dictBytElCount.Add(sensTyp.Key, lst.AsReadOnly());
                        }
                    }
                }
                catch (System.Exception e)
                {
                    JalmenexLogging.LogInfoException(typeof(DeviceFunctionAnalystVersion1),
                        "ServiceAnalysys", node?.Name, e);
                }
            }

            // The type sensor service is set only when some sensor type got choices, so otherwise
            // any existing one is left as it is.
            if (dictBytElCount.Any())
            {
                if (communication.AvailableServices.ContainsKey(nameof(ITypeSensorService)))
                {
                    communication.AvailableServices[nameof(ITypeSensorService)] = new TypeSensorService(dictBytElCount);
                }
                else
                {
                    communication.AvailableServices.Add(nameof(ITypeSensorService), new TypeSensorService(dictBytElCount));

                }
            }

            // Every Mx program is encrypted with the device password, the calibration tool adjusts
            // every Mx device, and the configurer reads and writes its parameters; an archive
            // container (0x9Fxx, as the configurer looks for it) offers the device's archive, a
            // universal gateway container (0xA0xx) the gateway's routing table and its sniffer.
            communication.AvailableServices[nameof(IPasswordService)] = new MxPasswordService(communication);
            communication.AvailableServices[nameof(ICalibrationService)] = new MxCalibrationService();
            communication.AvailableServices[nameof(IReadWriteService)] = new MxReadWriteService();
            if (device.AllNodesFlatten.Any(node => node.IsFolder && (node.Property.FullValue >> 8 & 0xFF) == 0x9F))
            {
                communication.AvailableServices[nameof(IArchiveService)] = new MxArchiveService(communication);
            }
            if (device.AllNodesFlatten.Any(node => node.IsFolder && (node.Property.FullValue >> 8 & 0xFF) == 0xA0))
            {
                communication.AvailableServices[nameof(IUniversalGatewayService)] = new MxUniversalGatewayService(communication);
                communication.AvailableServices[nameof(ISnifferService)] = new MxSnifferService(communication);
            }
        }

        /// <summary>
        /// Walks up through the parents. It returns true when no ancestor has the same FullValue
        /// and false at the first one that does. For a 0x9F01 folder inside another 0x9F01 folder,
        /// the inner one gets false.
        /// </summary>
        private bool IsRootContainer(Node node, int id)
        {
            if (node == null)
            {
                return true;
            }

            if (node.Property.FullValue == id)
            {
                return false;
            }

            return IsRootContainer(node.Parent, id);
        }
    }
}
