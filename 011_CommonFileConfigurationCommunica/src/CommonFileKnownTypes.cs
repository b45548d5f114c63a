/*
 * Supplies the known-type list that lets a saved project hold file-configured devices. The list
 * covers the concrete types stored behind interface-typed members: the HART and Jalmenex device
 * communications, their serial settings, the loaders, the value converters, the parameter options,
 * the device services and the HART command communications. The abstract DeviceFileCommunication
 * base is not listed; only its concrete subclasses are.
 */
using System;
using System.Collections.Generic;
using CommonFileConfigurationCommunication.Communications;
using CommonFileConfigurationCommunication.Communications.JalmenexConverters;
using CommonFileConfigurationCommunication.Communications.Loaders;
using CommonFileConfigurationCommunication.Options;
using CommonFileConfigurationCommunication.Services;
using CommonFileConfigurationCommunication.Services.HartProtocol;
using CommonFileConfigurationCommunication.Services.JalmenexProtocol;
using CommonFileConfigurationCommunication.Services.ModbusRtu;
using Jalmenex.Common.HartConfigurations.Communications;
using Jalmenex.Common.HartConfigurations.Converters;

namespace CommonFileConfigurationCommunication
{
    /// <summary>
    /// The types a saved project may hold behind the interfaces of a file-configured device, for
    /// the data contract serializer.
    /// </summary>
    public static class CommonFileKnownTypes
    {
        /// <summary>
        /// Each read builds a new array. A concrete type that a project keeps behind one of these
        /// interfaces must be added here, or the data contract serializer rejects it when saving or
        /// loading. Examples are a new service in the device's service dictionary, or a new
        /// converter or loader.
        /// </summary>
        public static IEnumerable<Type> KnownTypes => new[]
        {
            typeof(DeviceJalmenexCommunication), typeof(DeviceHartCommunication),
            typeof(SerialPortDeviceCommunicationSettings), typeof(JalmenexSerialPortDeviceCommunicationSettings),
            typeof(JalmenexParameterCommunication), typeof(JalmenexMasterLoader), typeof(HartLoader), typeof(Pr200Loader),
            typeof(BoolConverter), typeof(ClkFrmConverter), typeof(DSTConverter), typeof(DecDotiConverter), typeof(EnumConverter),
            typeof(FloatConverter), typeof(FloatWithErrorCodeConverter), typeof(IntConverter), typeof(ParpointConverter),
            typeof(SDecDotiConverter), typeof(StoredDotConverter), typeof(StringConverter), typeof(TimeConverter), typeof(UbConverter),
            typeof(SaveConfigOption), typeof(VersionInfoOption),
            typeof(ConflictCheckService), typeof(OnlineCheckService), typeof(ReadWriteService), typeof(SaveConfigService),
            typeof(RebootService), typeof(ZeroAdjustmentService), typeof(JalmenexInfoService), typeof(JalmenexProtocolInfo),
            typeof(JalmenexTimeService), typeof(ModbusProtocolInfo), typeof(ModbusProtocolRebootService),
            typeof(HartParameterCommunication), typeof(HartCommand0Communication), typeof(HartCommand1Communication),
            typeof(HartCommand2Communication), typeof(HartCommand15Communication), typeof(HartCommand34Communication),
            typeof(HartCommand35Communication), typeof(HartCommand40Communication), typeof(HartCommand44Communication),
            typeof(HartCommand47Communication), typeof(FloatHartConverter), typeof(SignedHartConverter), typeof(UnsignedHartConverter),
            typeof(StringHartConverter), typeof(EnumHartConverter)
        };
    }
}
