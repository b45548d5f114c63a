/*
 * Turns a file configuration into a Device. CreateCatalogue rebuilds the node tree as a
 * ParameterCatalogue and gives each parameter a default value, access rights and a protocol
 * communication with its converter. CreateDevice then picks the protocol from the first parameter
 * node that has a communication, fills a services dictionary from the node options and wraps it in
 * that protocol's device communication. With links options back to parameters through node
 * UniqueId equal to Parameter.Id, so the catalogue must exist before services are built. The
 * offline overload builds the line device first and re-wraps its catalogue and services, and
 * CreateCommunication later rebuilds a Jalmenex or HART communication from them.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO.Ports;
using System.Linq;
using Adjustment.CommonCommunication.Communications;
using Adjustment.ModbusConfigurations.Communications;
using ModbusConverters = Adjustment.ModbusConfigurations.Converters;
using CommonFileConfigurationCommunication.Communications;
using CommonFileConfigurationCommunication.Communications.JalmenexConverters;
using CommonFileConfigurationCommunication.Communications.Loaders;
using CommonFileConfigurationCommunication.Communications.Timeouts;
using CommonFileConfigurationCommunication.Services;
using CommonFileConfigurationCommunication.Services.HartProtocol;
using CommonFileConfigurationCommunication.Services.JalmenexProtocol;
using CommonFileConfigurationCommunication.Services.ModbusRtu;
using Configurer.CommonObjects.CommunicationClasses;
using Configurer.CommonObjects.ConfigurationClasses;
using Configurer.CommonObjects.DeviceInfoClasses;
using Configurer.CommonObjects.Interfaces;
using Configurer.CommonObjects.Options;
using Configurer.CommonObjects.ProjectClasses;
using Configurer.CommonObjects.Services;
using Configurer.CommonObjects.ValueTypes;
using Jalmenex.Common.HartConfigurations.Communications;
using Jalmenex.Common.HartConfigurations.Converters;
using Jalmenex.CommonConfiguration;
using Jalmenex.CommonConfiguration.Communications;
using Jalmenex.CommonConfiguration.NodeOptions;
using FirmwarePr200Service = Jalmenex.CommonConfiguration.Services.FirmwarePr200Service;
using FenleLix.Localization.Properties;
using Attribute = Configurer.CommonObjects.ConfigurationClasses.Attribute;
using Enum = Configurer.CommonObjects.ValueTypes.Enum;
using Parameter = Configurer.CommonObjects.ConfigurationClasses.Parameter;
using JalmenexTypes = Jalmenex.CommonConfiguration.Communications.JalmenexDataType;

namespace CommonFileConfigurationCommunication.Factories
{
    /// <summary>
    /// Builds a device from its configuration file (023): the parameter tree with each
    /// parameter's protocol communication, the services its options ask for, and the device
    /// communication of its protocol (Jalmenex, HART or Modbus RTU).
    /// </summary>
    public static class DeviceFactory
    {
        /// <summary>A device on a serial line with the given settings.</summary>
        public static Device CreateDevice(DeviceConfiguration configuration, IDeviceCommunicationSettings settings,
            List<AdditionalStatus> additionalStatuses, string category)
        {
            // Direct cast: any other settings type throws InvalidCastException here, before
            // anything is built.
            var serial = (SerialPortDeviceCommunicationSettings) settings;
            var root = CreateCatalogue(configuration);
            // Flattened depth first, with each catalogue's own parameters ahead of its
            // sub-catalogues'. With filters this list, so option lookups see parameters in this
            // order.
            var parameters = AllParameters(root).ToList();
            // Empty, not null, when the file has no protocol entry; this name goes to the protocol
            // info and the device communication.
            var protocol = configuration.Protocol?.Name ?? string.Empty;
            var services = new Dictionary<string, IDeviceService>();
            // Keyed by the service's own Name, so a later service with the same Name replaces an
            // earlier one. The Modbus path adds further entries keyed by type name.
            void Add(IDeviceService service) => services[service.Name] = service;

            // Read/write, online check and conflict check are added for every protocol. The last
            // two get empty lists when no parameter carries their option.
            Add(new ReadWriteService());
            Add(new OnlineCheckService(With<OnlineCheckOption>(configuration, parameters)));
            Add(new ConflictCheckService(With<ConflictCheckOption>(configuration, parameters)));
            // The save service is added only when at least one parameter is marked for saving.
            if (With<SaveConfigServiceOption>(configuration, parameters).Any())
                Add(new SaveConfigService(With<SaveConfigServiceOption>(configuration, parameters)));

            DeviceFileCommunication communication;
            // The protocol comes from the first parameter node with a communication; a
            // configuration with none is treated as Modbus.
            switch (ProtocolOf(configuration))
            {
                case Protocols.Jalmenex:
                    // One loader instance is shared by the info service, the time service and the
                    // device communication, so they all use the same settings.
                    var loader = new JalmenexMasterLoader {CommunicationSettings = settings};
                    Add(new JalmenexProtocolInfo(protocol));
                    if (With<DeviceInfoOption>(configuration, parameters).Any())
                        Add(new JalmenexInfoService(loader, With<DeviceInfoOption>(configuration, parameters)));
                    // Only the first parameter with the time option is used, and only if its
                    // communication is Jalmenex; otherwise no time service is added.
                    var clock = With<TimeServiceOption>(configuration, parameters).FirstOrDefault();
                    if (clock?.CommunicationParameters is JalmenexParameterCommunication clockCommunication)
                        Add(new JalmenexTimeService(loader, clockCommunication.Hash, clockCommunication.ChannelIndex, clockCommunication.Index,
                            clockCommunication.Converter));
                    // Firmware update comes from the configuration's own services list, not from
                    // node options, and its loader works over the serial settings directly.
                    var firmware = configuration.Services.OfType<FirmwarePr200Service>().FirstOrDefault();
                    if (firmware != null)
                        Add(new Services.Firmware.FirmwareLocalUpdateService(new Pr200Loader(serial), firmware.FirmwareCategory));
                    communication = new DeviceJalmenexCommunication(protocol, loader, services);
                    break;
                case Protocols.Hart:
                    // Reboot is offered if a tree parameter carries the option or if any node
                    // does, catalogues included, which With alone would miss.
                    if (With<RebootOption>(configuration, parameters).Any() || configuration.Nodes.Any(n => n.Options.OfType<RebootOption>().Any()))
                        Add(new RebootService(serial));
                    // Zero adjustment is offered when any parameter node writes the
                    // primary-variable-zero HART parameter.
                    if (configuration.Nodes.OfType<Jalmenex.CommonConfiguration.TreeNodes.Parameter>()
                        .Any(p => (p.Communication as HartCommunication)?.HartWriteParameter == HartParameter.PrimaryVariableZero))
                        Add(new ZeroAdjustmentService(serial));
                    communication = new DeviceHartCommunication(protocol, serial, services);
                    break;
                default:
                    // Modbus returns here, so IdentityHash and AdditionalInfo below are set only
                    // for Jalmenex and HART. The dictionary passed on already holds the name-keyed
                    // entries added above.
                    return CreateModbusDevice(configuration, serial, root, parameters, services, additionalStatuses);
            }

            communication.IdentityHash = configuration.Hash;
            communication.AdditionalInfo = configuration.Version;
            return new Device(root, communication, configuration.Name, additionalStatuses);
        }

        /// <summary>An offline device, e.g. one added from the file without a line.</summary>
        public static Device CreateDevice(DeviceConfiguration configuration, string title, string category)
        {
            // The device keeps the services it has on a line, so that the plug-in's
            // UpdateCommunication brings it online with them; offline only the protocol table is
            // handed out.
            var device = CreateDevice(configuration, new SerialPortDeviceCommunicationSettings("1", 9600, Parity.None, 8, StopBits.One, string.Empty),
                new List<AdditionalStatus>(), category);
            // The line device is built with fixed serial settings (address "1", 9600, 8N1) and its
            // tree and services are reused. The services go into a new dictionary, so the entry
            // set below does not touch the line device's dictionary.
            var services = device.DeviceCommunication.GetServices().ToDictionary(service => service.Key, service => service.Value);
            // Keyed by the interface name: Modbus gets ModbusProtocolInfo, and every other
            // protocol, HART included, gets JalmenexProtocolInfo, replacing any entry already
            // under that key.
            services[nameof(IProtocolInfoService)] = ProtocolOf(configuration) == Protocols.Modbus
                ? (IDeviceService) new ModbusProtocolInfo(configuration.Protocol?.Name)
                : new JalmenexProtocolInfo(configuration.Protocol?.Name);
            // The offline device reuses the line device's catalogue, so its parameters keep their
            // protocol communications for CreateCommunication. Additional statuses are not carried
            // over.
            return new Device(device.RootParameterCatalogue, new DeviceOfflineCommunication(services, null, null, title, configuration.Version), configuration.Name);
        }

        /// <summary>
        /// The communication of an offline device's own protocol on a serial line, with the
        /// services it kept, as CreateDevice makes it on the line; null for a Modbus device.
        /// </summary>
        public static DeviceFileCommunication CreateCommunication(DeviceOfflineCommunication offline, SerialPortDeviceCommunicationSettings settings)
        {
            // The protocol is read back from the first parameter with a communication. With no
            // current device or no such parameter this is null, and the result is null.
            var first = offline.CurrentDevice?.AllDeviceParameters.Select(p => p.CommunicationParameters).FirstOrDefault(c => c != null);
            // The name prefers a JalmenexProtocolInfo among the kept services, which the offline
            // overload also puts in for HART devices, and falls back to the offline
            // communication's own protocol name.
            var protocol = offline.PossibleDeviceServices.Values.OfType<JalmenexProtocolInfo>().FirstOrDefault()?.Name ?? offline.ProtocolName;
            var communication = first is JalmenexParameterCommunication
                ? new DeviceJalmenexCommunication(protocol, new JalmenexMasterLoader {CommunicationSettings = settings}, offline.PossibleDeviceServices)
                : first is HartParameterCommunication ? new DeviceHartCommunication(protocol, settings, offline.PossibleDeviceServices) : (DeviceFileCommunication) null;
            // Only the version is restored; IdentityHash is not set on this path.
            if (communication != null)
                communication.AdditionalInfo = offline.Version;
            return communication;
        }

        /// <summary>
        /// A Modbus RTU device; its communication looks services up by the name of the type asked
        /// for, so they are keyed that way.
        /// </summary>
        private static Device CreateModbusDevice(DeviceConfiguration configuration, SerialPortDeviceCommunicationSettings settings, ParameterCatalogue root,
            IList<Parameter> parameters, Dictionary<string, IDeviceService> services, List<AdditionalStatus> additionalStatuses)
        {
            // Modbus entries are added next to the name-keyed ones CreateDevice already put in, so
            // the dictionary holds both kinds of key.
            services[nameof(IReadWriteService)] = new ReadWriteService();
            services[nameof(IProtocolInfoService)] = new ModbusProtocolInfo(configuration.Protocol?.Name);
            services[nameof(Adjustment.CommonCommunication.Services.OnlineCheckService)] =
                new Adjustment.CommonCommunication.Services.OnlineCheckService(With<OnlineCheckOption>(configuration, parameters));
            var reboot = With<RebootOption>(configuration, parameters);
            // Reboot is taken only from tree parameters with the option; catalogue nodes are not
            // checked here, unlike the HART path.
            if (reboot.Any())
                services[nameof(IRebootService)] = new ModbusProtocolRebootService(reboot);
            // The address must parse as a byte (0 to 255), otherwise FormatException or
            // OverflowException is thrown. The configuration version is passed in two argument
            // positions.
            var communication = new DeviceModbusSerialCommunication(byte.Parse(settings.Address), configuration.Version, null, null, configuration.Version,
                settings.BaudRate, settings.Parity, settings.DataBits, settings.StopBits, settings.SerialPort, services)
                {ReadWriteTimeout = new ModbusReadWriteTimeout().Value};
            return new Device(root, communication, configuration.Name, additionalStatuses);
        }

        private enum Protocols
        {
            Jalmenex,
            Hart,
            Modbus
        }

        private static Protocols ProtocolOf(DeviceConfiguration configuration)
        {
            // The first parameter node in file order with a non-null communication decides. A file
            // with only catalogues, or without any communications, counts as Modbus.
            var communication = configuration.Nodes.OfType<Jalmenex.CommonConfiguration.TreeNodes.Parameter>()
                .Select(p => p.Communication).FirstOrDefault(c => c != null);
            return communication is JalmenexCommunication ? Protocols.Jalmenex : communication is HartCommunication ? Protocols.Hart : Protocols.Modbus;
        }

        /// <summary>The parameters whose file node carries the option, in file order.</summary>
        private static List<Parameter> With<TOption>(DeviceConfiguration configuration, IEnumerable<Parameter> parameters) where TOption : NodeOption
        {
            // Node UniqueIds go into an object set that is matched against each Parameter.Id by
            // Equals. Catalogue ids may enter the set, but only parameters come out, in the order
            // of the given sequence.
            var ids = new HashSet<object>(configuration.Nodes.Where(n => n.Options.OfType<TOption>().Any()).Select(n => (object) n.UniqueId));
            return parameters.Where(p => ids.Contains(p.Id)).ToList();
        }

        private static IEnumerable<Parameter> AllParameters(ParameterCatalogue catalogue) =>
            catalogue.Parameters.Concat(catalogue.SubCatalogues.SelectMany(AllParameters));

        #region Tree

        private static ParameterCatalogue CreateCatalogue(DeviceConfiguration configuration)
        {
            // Top-level nodes are those whose parent id matches no node's TreeId or equals their
            // own TreeId. For example, with TreeIds {1,2} and parents {0,1}, node 1 is top level
            // because 0 is unknown, and node 2 goes under it. Nodes in a parent cycle of two or
            // more are never reached and are left out.
            var ids = new HashSet<int>(configuration.Nodes.Select(n => n.TreeId));
            var root = new ParameterCatalogue(configuration.Name, new List<ParameterCatalogue>(), new List<Parameter>(), null, 0);
            Fill(root, configuration.Nodes.Where(n => !ids.Contains(n.TreeParentId) || n.TreeParentId == n.TreeId), configuration.Nodes);
            return root;
        }

        private static void Fill(ParameterCatalogue catalogue, IEnumerable<Jalmenex.CommonConfiguration.TreeNodes.Node> children,
            IList<Jalmenex.CommonConfiguration.TreeNodes.Node> nodes)
        {
            foreach (var node in children)
            {
                // Catalogues recurse and parameters are created; any other node type is skipped.
                if (node is Jalmenex.CommonConfiguration.TreeNodes.Catalog)
                {
                    var sub = new ParameterCatalogue(node.Name, node.Name, new int[0], new List<ParameterCatalogue>(), new List<Parameter>(),
                        catalogue, RuntimeOptions(node), AccessRights.ReadWrite, node.UniqueId);
                    catalogue.SubCatalogues.Add(sub);
                    // Excluding the node itself stops a self-parented catalogue from recursing
                    // into itself forever. Each call rescans the whole node list.
                    Fill(sub, nodes.Where(n => n.TreeParentId == node.TreeId && n != node), nodes);
                }
                else if (node is Jalmenex.CommonConfiguration.TreeNodes.Parameter parameter)
                    catalogue.Parameters.Add(CreateParameter(parameter, catalogue));
            }
        }

        private static Parameter CreateParameter(Jalmenex.CommonConfiguration.TreeNodes.Parameter node, ParameterCatalogue parent)
        {
            // TypeOf and Value map unknown or empty text to defaults, so the value object is never
            // null. Non-empty text that does not fit the type can still throw in Value.
            var type = TypeOf(node.ValueType);
            var value = Value(type, node.DefaultValue);
            // Case-insensitive; unparsable or missing text leaves the view at the enum's zero
            // value.
            System.Enum.TryParse(node.DesiredView ?? string.Empty, true, out ElementDesiredView view);
            // Reboot parameters get a read-only DefaultValue attribute holding the file's default.
            var attributes = node.Options.OfType<RebootOption>().Any()
                ? new[] {new Attribute(Resources.DefaultValue, value, AccessRights.Read, type)}
                : new Attribute[0];
            var access = node.IsReadOnly ? AccessRights.Read : AccessRights.ReadWrite;
            // HART commands override IsReadOnly. No read command gives Write, even when there is
            // no write command either; no write command gives Read; with both present the
            // IsReadOnly result stays.
            if (node.Communication is HartCommunication hart)
                access = hart.HartReadCommand == null ? AccessRights.Write : hart.HartWriteCommand == null ? AccessRights.Read : access;
            return new Parameter(node.Name, node.Name, new int[0], access, type, attributes,
                RuntimeOptions(node), CreateCommunication(node, type, view), value, parent, null, view, node.Suffix ?? string.Empty,
                node.IsOperative, node.UniqueId);
        }

        /// <summary>The options the runtime reads; the others become services.</summary>
        private static IEnumerable<IOption> RuntimeOptions(Jalmenex.CommonConfiguration.TreeNodes.Node node)
        {
            // Only these three option kinds reach the runtime; others, such as online check or
            // reboot, are read through With in CreateDevice. The sequence is lazy, so nothing runs
            // until it is enumerated.
            foreach (var option in node.Options)
            {
                if (option is SaveConfigServiceOption save)
                    yield return new Options.SaveConfigOption(save.Order);
                else if (option is Jalmenex.CommonConfiguration.NodeOptions.VersionInfoOption)
                    yield return new Options.VersionInfoOption();
                else if (option is ExternalIdOption external)
                    yield return new AdditionalIdOption(external.Id);
            }
        }

        private static ElementType TypeOf(string valueType)
        {
            // Case-insensitive parse. Text that fails leaves the enum's zero value, which goes
            // through the switch like any other value, and unlisted members map to Byte.
            System.Enum.TryParse(valueType ?? string.Empty, true, out ConfigValueType type);
            switch (type)
            {
                case ConfigValueType.Integer: return ElementType.Signed;
                case ConfigValueType.Uinteger: return ElementType.Unsigned;
                case ConfigValueType.Float: return ElementType.Float;
                case ConfigValueType.String: return ElementType.String;
                case ConfigValueType.Date: return ElementType.Date;
                case ConfigValueType.DateTime: return ElementType.DateTime;
                case ConfigValueType.TimeSpan: return ElementType.Time;
                case ConfigValueType.FixPoint: return ElementType.FixPoint;
                case ConfigValueType.Enumeration: return ElementType.Enum;
                case ConfigValueType.Boolean: return ElementType.Bool;
                default: return ElementType.Byte;
            }
        }

        /// <summary>The file's default value as the runtime type of the parameter (never null).</summary>
        private static object Value(ElementType type, object value)
        {
            // Null becomes an empty string here, so null and "" both take the empty branch.
            // Non-empty text that does not fit the type throws; for example, "300" for Byte
            // overflows.
            var text = Convert.ToString(value, CultureInfo.InvariantCulture);
            var empty = string.IsNullOrEmpty(text);
            switch (type)
            {
                case ElementType.Signed: return empty ? 0L : Convert.ToInt64(value, CultureInfo.InvariantCulture);
                case ElementType.Unsigned: return empty ? 0UL : Convert.ToUInt64(value, CultureInfo.InvariantCulture);
                case ElementType.Float: return empty ? 0f : Convert.ToSingle(value, CultureInfo.InvariantCulture);
                case ElementType.Bool: return !empty && Convert.ToBoolean(value, CultureInfo.InvariantCulture);
                case ElementType.Byte: return empty ? (byte) 0 : Convert.ToByte(value, CultureInfo.InvariantCulture);
                case ElementType.Date:
                case ElementType.DateTime: return empty ? DateTime.MinValue : Convert.ToDateTime(value, CultureInfo.InvariantCulture);
                // A TimeSpan passes through unchanged; text is parsed invariantly, so "01:30:00"
                // becomes 90 minutes.
                case ElementType.Time: return value is TimeSpan span ? span : empty ? TimeSpan.Zero : TimeSpan.Parse(text, CultureInfo.InvariantCulture);
                case ElementType.FixPoint:
                    // Anything but a file FixPoint, including a numeric default, becomes
                    // FixPoint(0, 0).
                    return value is Jalmenex.CommonConfiguration.DataTypes.FixPoint fix ? new FixPoint(fix.Value, fix.PointPosition) : new FixPoint(0, 0);
                case ElementType.Enum:
                    var enumeration = value as Jalmenex.CommonConfiguration.DataTypes.Enumeration;
                    var values = enumeration?.Values?.Select(v => new Enum(v.Name, v.Id)).ToList() ?? new List<Enum>();
                    // The selected value is the one whose id equals the file default's id,
                    // otherwise the first value. For example, values A=1 and B=2 with default 2
                    // picks B, no default picks A, and a default id not in the list gives null.
                    // With no values the predicate never runs and selected is null.
                    var selected = values.FirstOrDefault(v => v.Value == (enumeration?.DefaultValue?.Id ?? values.FirstOrDefault().Value));
                    return new EnumValue(values, selected);
                // String and any other type keep the invariant text.
                default: return text ?? string.Empty;
            }
        }

        #endregion

        #region Communications

        private static IParametersCommunication CreateCommunication(Jalmenex.CommonConfiguration.TreeNodes.Parameter node, ElementType type,
            ElementDesiredView view)
        {
            // Returns null for a node without a known communication; ProtocolOf skips such nodes.
            switch (node.Communication)
            {
                case JalmenexCommunication jalmenex:
                    return new JalmenexParameterCommunication(jalmenex, JalmenexConverter(jalmenex.JalmenexDataType, view));
                case HartCommunication hart:
                    // Converter size follows the read parameter, else the write parameter, else
                    // DeviceId (3 bytes).
                    var hartParameter = hart.HartReadParameter ?? hart.HartWriteParameter ?? HartParameter.DeviceId;
                    return new HartParameterCommunication(node.Name, hart.HartReadCommand, hart.HartReadParameter, hart.HartWriteCommand,
                        hart.HartWriteParameter, hart.Id, hart.GetIdentityHashCode(), HartConverter(type, hartParameter));
                case ModbusCommunication modbus:
                    return ModbusCommunication(node.Name, modbus, type);
                default:
                    return null;
            }
        }

        private static JalmenexIoConverterWrapper JalmenexConverter(JalmenexTypes.JalmenexBase dataType, ElementDesiredView view)
        {
            switch (dataType)
            {
                case JalmenexTypes.Ascii ascii: return new StringConverter(ascii.Size);
                case JalmenexTypes.Bool flag: return new BoolConverter(flag.Size, flag.FalseValue, flag.TrueValue);
                case JalmenexTypes.Enum enumeration: return new EnumConverter(enumeration.Size);
                case JalmenexTypes.ClkFrmTime time: return new TimeConverter(time.Size, time.IsBcd, time.ClockTemplate);
                case JalmenexTypes.ClkFrmDateTime clock: return new ClkFrmConverter(clock.Size, clock.IsBcd, clock.ClockTemplate, clock.DayMonthStartFromOne);
                case JalmenexTypes.DecDot decDot: return new DecDotiConverter(decDot.IsBcd);
                case JalmenexTypes.DecDotSgnd decDotSigned: return new SDecDotiConverter(decDotSigned.IsBcd);
                case JalmenexTypes.StoredDot storedDot: return new StoredDotConverter(storedDot.IsBcd);
                case JalmenexTypes.Float single:
                    // A float with the FloatWithErrorCode view reads through the error-code
                    // converter; other views use the plain float converter.
                    return view == ElementDesiredView.FloatWithErrorCode
                        ? new FloatWithErrorCodeConverter(single.Size, null, single.HasTimeStamp)
                        : (JalmenexIoConverterWrapper) new FloatConverter(single.Size, single.HasTimeStamp);
                case JalmenexTypes.I signed: return new IntConverter(signed.Size);
                case JalmenexTypes.U unsigned: return new UbConverter(unsigned.Size);
                // Unknown or null data types throw NotSupportedException, which aborts building
                // the whole device.
                default: throw new NotSupportedException(dataType?.GetType().Name);
            }
        }

        private static IHartValueConverter HartConverter(ElementType type, HartParameter parameter)
        {
            // DeviceId takes 3 bytes, DeviceType 2 and any other parameter 1. Floats always use 4
            // bytes and enums take no size.
            var size = parameter == HartParameter.DeviceId ? 3 : parameter == HartParameter.DeviceType ? 2 : 1;
            switch (type)
            {
                case ElementType.Float: return new FloatHartConverter(4);
                case ElementType.Signed: return new SignedHartConverter(size);
                case ElementType.Enum: return new EnumHartConverter();
                case ElementType.String: return new StringHartConverter(size);
                default: return new UnsignedHartConverter(size);
            }
        }

        private static ModbusParameterCommunication ModbusCommunication(string name, ModbusCommunication modbus, ElementType type)
        {
            // Each register is 2 bytes, so Length 2 gives 4 bytes for the converter. Coil and
            // discrete input reads ignore this and use 1 byte.
            var bytes = (int) modbus.Length * 2;
            // Only the multi-register and multi-coil write commands set this flag; any other write
            // command passes false.
            var multiple = modbus.ModbusWriteCommand == ModbusWriteCommand.WriteMultipleRegisters || modbus.ModbusWriteCommand == ModbusWriteCommand.WriteMultipleCoils;
            switch (modbus.ModbusReadCommand)
            {
                case ModbusReadCommand.ReadCoil:
                    return new ModbusCoilsCommunication(name, modbus.Id, modbus.Registry, modbus.Length, new ModbusConverters.UnsignedModbusConverter(1), multiple);
                case ModbusReadCommand.ReadDiscreteInputs:
                    return new ModbusDiscreteInputsCommunication(name, modbus.Id, modbus.Registry, modbus.Length, new ModbusConverters.UnsignedModbusConverter(1));
                case ModbusReadCommand.ReadInputRegisters:
                    return new ModbusInputRegistersCommunication(name, modbus.Id, modbus.Registry, modbus.Length, ModbusConverter(type, bytes),
                        modbus.IsLittleEndian, modbus.IsLittleEndianWords);
                // Holding registers and any other read command end up here.
                default:
                    return new ModbusHoldingRegistryCommunication(name, modbus.Id, modbus.Registry, modbus.Length, ModbusConverter(type, bytes), multiple,
                        modbus.IsLittleEndian, modbus.IsLittleEndianWords);
            }
        }

        private static ModbusConverters.IModbusValueConverter ModbusConverter(ElementType type, int bytes)
        {
            // Bool, Byte, Unsigned and any other type use the unsigned converter with the register
            // byte count.
            switch (type)
            {
                case ElementType.Float: return new ModbusConverters.FloatModbusConveter(bytes);
                case ElementType.Signed: return new ModbusConverters.SignedModbusConverter(bytes);
                case ElementType.FixPoint: return new ModbusConverters.FixPointConverter(bytes);
                case ElementType.Enum: return new ModbusConverters.EnumConverter();
                case ElementType.String: return new ModbusConverters.StringConverter(bytes);
                case ElementType.DateTime: return new ModbusConverters.DateTimeConveter(bytes);
                case ElementType.Date: return new ModbusConverters.DateConveter(bytes);
                case ElementType.Time: return new ModbusConverters.TimeConverter(bytes);
                default: return new ModbusConverters.UnsignedModbusConverter(bytes);
            }
        }

        #endregion
    }
}
