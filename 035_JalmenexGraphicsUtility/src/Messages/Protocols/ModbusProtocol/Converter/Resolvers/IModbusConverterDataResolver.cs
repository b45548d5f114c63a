/*
 * Internal contract matching the autodetect one: test whether a parameter is handled, then build
 * its Modbus converter description, typed as ModbusConverterDataBase.
 */
using System.Diagnostics.CodeAnalysis;
using Configurer.CommonObjects.ConfigurationClasses;
using CommonMxCommunication.Communications;
using CommonMxCommunication.Converters;
using Jalmenex.GraphicsUtility.Messages.Protocols.ModbusProtocol.Converter.Models;

namespace Jalmenex.GraphicsUtility.Messages.Protocols.ModbusProtocol.Converter.Resolvers;

internal interface IModbusConverterDataResolver
{
    bool IsForParameter(Parameter parameter);
    ModbusConverterDataBase GetConverterData(Parameter parameter);
}
