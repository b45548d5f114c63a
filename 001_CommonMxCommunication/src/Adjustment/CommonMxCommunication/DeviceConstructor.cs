/*
 * Turns a parsed Mx device node tree into the configurer's catalogue model, and reads parameter
 * values over Modbus. ConstructDevice starts a recursive walk at the root node. CreateCatalogue
 * makes one catalogue per folder node and one parameter per leaf, and CreateParameter picks each
 * leaf's element type, converter and name. ContainerOptions attaches positional options to the
 * parameters of archive and universal gateway containers. ReadParametersValue works apart from the
 * walk and fills parameters that are already built.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Adjustment.CommonMxCommunication.DeviceStructs;
using Adjustment.CommonMxCommunication.Helpers;
using Adjustment.CommonMxCommunication.Strategies;
using Configurer.CommonObjects.ProjectClasses;
using Configurer.CommonObjects.CommunicationClasses;
using Configurer.CommonObjects.ConfigurationClasses;
using Configurer.CommonObjects.DeviceInfoClasses;
using Configurer.CommonObjects.Interfaces;
using Configurer.CommonObjects.Options;
using Jalmenex.Common.Tools.Logging;
using FenleLix.Localization.Properties;
using CommonMxCommunication.Communications;
using CommonMxCommunication.Exceptions;
using CommonMxCommunication.Factories;
using CommonMxCommunication.Interfaces;
using Modbus.Device;
using ElementType = Configurer.CommonObjects.ConfigurationClasses.ElementType;
using MxDeviceCommunication = CommonMxCommunication.Communications.MxDeviceCommunication;
using MxProtocolDevice = Adjustment.CommonMxCommunication.DeviceStructs.MxProtocolDevice;
using Node = CommonMxCommunication.DeviceStructs.Node;
using NodeModificator = CommonMxCommunication.DeviceStructs.NodeModificator;
using ValueTypes = CommonMxCommunication.DeviceStructs.ValueTypes;

namespace CommonMxCommunication
{
    public class DeviceConstructor
    {
        /// <summary>
        /// Any failure during conversion, including converter or factory errors, is rethrown as
        /// ConvertingToConfigFormatException with the cause as inner exception. The root starts at
        /// step -1, so its fallback name is "0".
        /// </summary>
        public Device ConstructDevice(MxProtocolDevice mxDevice, IDeviceCommunication communucation, List<AdditionalStatus> statuses)
        {
            var configurationTree = mxDevice.ConfigurationTree;
            try
            {
                var rootCatalogue = CreateCatalogue(configurationTree, -1, null);
                return new Device(rootCatalogue, communucation, mxDevice.Name, statuses) {IsDeviceOnline = true};
            }
            catch (Exception e)
            {
                throw new ConvertingToConfigFormatException(Resources.ConfigurationProtocol_ConvertingError, e);
            }
        }

        /// <summary>
        /// Reads each parameter's register in order, awaiting one read at a time. Parameters
        /// without ParameterCommunication are skipped and do not affect the result. IOException and
        /// InvalidOperationException are rethrown and end the whole pass. Any other error is logged
        /// with the register address in hex and the parameter keeps its old value. The loop then
        /// goes on with the rest, and the method returns false.
        /// </summary>
        public static async Task<bool> ReadParametersValue(IReadOnlyList<Parameter> parameters, ModbusMaster master,
            byte slaveAddress)
        {
            var result = true;
            foreach (var parameter in parameters)
            {
                var communication = parameter.CommunicationParameters as ParameterCommunication;
                if (communication == null)
                {
                    continue;
                }
                try
                {
                    var value = await communication.ReadRegistry(master, slaveAddress, parameter.Value);
                    parameter.UpdateValueFromDevice(value);
                }
                catch (IOException)
                {
                    throw;
                }
                catch (InvalidOperationException)
                {
                    throw;
                }
                catch (Exception e)
                {
                    JalmenexLogging.LogErrorException(typeof(DeviceConstructor), "ReadParametersValue",
                        communication.ModbusRegistry?.ToString("X"), e);
                    result = false;
                }
            }
            return result;
        }

        /// <summary>
        /// Depth-first: sub-catalogues are built before this catalogue's parameters, each one step
        /// higher, so unnamed folders are named by depth (root "0", its sub-folders "1").
        /// Parameters are numbered by position among non-folder children only, from 1, because
        /// CreateParameter increments the index.
        /// </summary>
        private ParameterCatalogue CreateCatalogue(Node node, int currentStep,
            ParameterCatalogue parent)
        {
            currentStep++;
            var result = new ParameterCatalogue(GetName(node.Modificators, currentStep),
                new List<ParameterCatalogue>(), new List<Parameter>(), parent, node.Index);
            foreach (var n in node.Children.Where(n => n.IsFolder))
            {
                result.SubCatalogues.Add(CreateCatalogue(n, currentStep, result));
            }
            var index = 0;
            foreach (var n in node.Children.Where(n => !n.IsFolder))
            {
                result.Parameters.Add(CreateParameter(n, index, result));
                index++;
            }
            // Zip pairs parameters with option arrays by position and stops at the shorter
            // sequence, so non-container nodes get no options.
            foreach (var (parameter, options) in result.Parameters.Zip(ContainerOptions(node, result.Parameters.Count), (p, o) => (p, o)))
            {
                foreach (var option in options)
                    ((ICollection<IOption>) parameter.Options).Add(option);
            }
            return result;
        }

        /// <summary>
        /// The archive container (0x9Fxx) holds the archive period, file count and file volume, then
        /// the archived parameters; the universal gateway container (0xA0xx) holds the gateway mode,
        /// then the routing table records (0 to the routes count). Their parameters carry, by
        /// position, the options the configurer finds them by.
        /// </summary>
        private static IEnumerable<IOption[]> ContainerOptions(Node node, int count)
        {
            // The container kind is bits 8 to 15 of FullValue, because >> binds tighter than &:
            // for 0x9F03, (0x9F03 >> 8) & 0xFF is 0x9F.
            switch (node.Property.FullValue >> 8 & 0xFF)
            {
                case 0x9F:
                    // The first three leaves get the fixed archive options, and each later leaf
                    // gets an ArchiveOption with its own value size. Skip(3) runs over the same
                    // leaves CreateCatalogue numbered, so positions stay aligned.
                    return new[] {new IOption[] {new ArchivingPeriodOption()}, new IOption[] {new ArchiveFilesAmountOption()}, new IOption[] {new ArchiveVolumeOption()}}
                        .Concat(node.Children.Where(n => !n.IsFolder).Skip(3).Select(n => new IOption[] {new ArchiveOption {ValueSize = n.Property.ValueSize}}));
                case 0xA0:
                    // With 5 parameters, the first gets the mode option plus RoutesCount 3 and the
                    // other 4 each get a route option. Math.Max keeps the range length from going
                    // negative when count is 0.
                    return new[] {new IOption[] {new UniversalGatewayModeOption(), new UniversalGatewayRoutesCountOption {RoutesCount = count - 2}}}
                        .Concat(Enumerable.Range(1, Math.Max(0, count - 1)).Select(i => new IOption[] {new UniversalGatewayRouteOption()}));
                default:
                    return new IOption[0][];
            }
        }

        private static readonly IReadOnlyList<int> ModificatorsToAttributes = new List<int>() {6};

        private Parameter CreateParameter(Node node, int currentStep, ParameterCatalogue parent)
        {
            currentStep++;
            var elementType = GetElementType(node.Property.ValueType, node.Modificators);
            var converter = ConverterFactory.GetConverter(elementType, node);
            var parameter = ParameterFactory.GetParameter(GetName(node.Modificators, currentStep), elementType,
                node, converter, parent);
            // A default value modificator is kept as the parameter's read-only default attribute,
            // the factory value the configurer restores.
            if (node.Modificators.Any(modificator => ModificatorsToAttributes.Contains(modificator.Header)))
            {
                ((ICollection<Configurer.CommonObjects.ConfigurationClasses.Attribute>) parameter.Attributes).Add(new Configurer.CommonObjects.ConfigurationClasses.Attribute(
                    Resources.ConfigurationProtocol_DefaultValueModificator, parameter.Value, AccessRights.Read, elementType));
            }
            return parameter;
        }

        private ElementType GetElementType(ValueTypes deviceType,
            IEnumerable<NodeModificator> modificators)
        {
            var passwordModificator = modificators.FirstOrDefault(mod => mod.Header == (int) Modificators.Password);
            // A Password modificator whose first byte is SpecialProperty.Password forces the
            // Password type; with no such modificator Value is null. Otherwise ElementType comes
            // from a numeric cast, so both enums must share values.
            if (passwordModificator.Value != null && passwordModificator.Value[0] == (byte) SpecialProperty.Password)
                return ElementType.Password;

            return (ElementType) deviceType;
        }

        private string GetName(IEnumerable<NodeModificator> modificators, int currentStep)
        {
            // Takes the first modificator whose header belongs to any supported language, so the
            // order of modificators decides which language is shown.
            var supportedModificator = modificators.FirstOrDefault(
                mod => SupportedLanguages.LanguageToModificator.Values.Any(
                    m => m.Modificator == mod.Header));
            if (supportedModificator.Value == null)
            {
                return currentStep.ToString();
            }
            var modificatorToAscii = SupportedLanguages.LanguageToModificator.FirstOrDefault(
                m => m.Value.Modificator == supportedModificator.Header).Value;
            // Decodes the raw name bytes with the code page of the language that owns that header.
            var encoding = Encoding.GetEncoding(modificatorToAscii.TableCode);
            return encoding.GetString(supportedModificator.Value);
        }
    }
}
