#region

using System;
using System.Linq;
using CommonMxCommunication.Converters;
using Configurer.CommonObjects.CommunicationClasses;
using Configurer.CommonObjects.ConfigurationClasses;
using Configurer.CommonObjects.ValueTypes;
using Jalmenex.Common.Tools.Logging;
using FenleLix.Localization.Properties;
using CommonMxCommunication.Communications;
using CommonMxCommunication.DeviceStructs;
using CommonMxCommunication.Exceptions;
using CommonMxCommunication.Helpers;
using CommonMxCommunication.Interfaces;
using ElementType = Configurer.CommonObjects.ConfigurationClasses.ElementType;
using ValueTypes = CommonMxCommunication.DeviceStructs.ValueTypes;

#endregion

namespace CommonMxCommunication.Factories
{
	public static class ParameterFactory
	{
		/// <summary>
		/// Builds a Parameter from a configuration node. Enum nodes take their default straight
		/// from the DefaultValue modificator through ValueConverter; every other type goes through
		/// the Modbus converter with a protocol fallback.
		/// </summary>
		public static Parameter GetParameter(string parameterName, ElementType elementType, Node node, IModbusValueConverter conveter, ParameterCatalogue parent)
		{
			var parameterLength = (int) node.Property.ValueSize;
			var communication = GetParametersCommunication(node.Index, node.Modificators, parameterLength, node.Property.ValueType, conveter);
			if (node.Property.ValueType == ValueTypes.Enum)
			{
                // NodeModificator is a struct, so FirstOrDefault yields a default instance with a
                // null Value when no DefaultValue modificator exists, not a null reference.
                var modificatorPossibleValueOfEnum = node.Modificators.FirstOrDefault(mod => mod.Header == ModificatorsValues.DefaultValue);
                var defaultValue = ValueConverter.Convert(modificatorPossibleValueOfEnum.Value, node.Property.ValueType, node);
                return NewParameter(parameterName, elementType, communication, defaultValue, parent, null);
            }
				
			var @value = GetDefaultValue(node, conveter);
			return NewParameter(parameterName, elementType, communication, @value, parent, GetValidator(node, conveter));
		}

		/// <summary>
		/// Attributes and options are lists, so the device constructor can add to them.
		/// </summary>
		private static Parameter NewParameter(string name, ElementType elementType, IParametersCommunication communication, object value,
			ParameterCatalogue parent, Configurer.CommonObjects.Interfaces.IValidator validator) =>
			new Parameter(name, name, new int[0], AccessRights.ReadWrite, elementType, new System.Collections.Generic.List<Configurer.CommonObjects.ConfigurationClasses.Attribute>(),
				new Configurer.CommonObjects.Interfaces.IOption[0], communication, value, parent, validator);

		/// <summary>
		/// The MinValue and MaxValue modificators of a number bound its values; a string, a node
		/// without both, or one whose limits do not convert gets no validator, as a malformed default
		/// falls back above.
		/// </summary>
		private static Configurer.CommonObjects.Interfaces.IValidator GetValidator(Node node, IModbusValueConverter conveter)
		{
			var min = node.Modificators.FirstOrDefault(modificator => modificator.Header == ModificatorsValues.MinValue);
			var max = node.Modificators.FirstOrDefault(modificator => modificator.Header == ModificatorsValues.MaxValue);
			try
			{
				return min.Value == null || max.Value == null || node.Property.ValueType == ValueTypes.String ? null : (Configurer.CommonObjects.Interfaces.IValidator) Activator.CreateInstance(
					typeof(Configurer.CommonObjects.DataValidators.NumericValidator<>).MakeGenericType(conveter.Convert(min.Value).GetType()),
					conveter.Convert(min.Value), conveter.Convert(max.Value));
			}
			catch (Exception)
			{
				return null;
			}
		}

		/// <summary>
		/// Any failure while converting the stored default falls back to the protocol default for
		/// the value type, so a malformed modificator never stops parameter creation.
		/// </summary>
		private static object GetDefaultValue(Node node, IModbusValueConverter conveter)
		{
            try
            {
                var mod = node.Modificators.FirstOrDefault(modificator => modificator.Header == ModificatorsValues.DefaultValue);
				return mod.Value != null ? conveter.Convert(mod.Value) : ProtocolDefaultValues.GetDefaultValue(node.Property.ValueType, conveter);
			}
			catch (Exception)
			{
				return ProtocolDefaultValues.GetDefaultValue(node.Property.ValueType, conveter);
			}
		}

		/// <summary>
		/// A node without a ModbusRegister modificator gets a communication object with no register
		/// and no converter. The node's index (its place in the program's tree) is the communication id,
		/// the same in every device of one program (paste finds a copied value by it).
		/// </summary>
		private static IParametersCommunication GetParametersCommunication(int index, System.Collections.Generic.IEnumerable<NodeModificator> modificators, int valueLength, ValueTypes type, IModbusValueConverter conveter)
		{
			var mod = modificators.FirstOrDefault(modificator => modificator.Header == ModificatorsValues.ModbusRegister);
			if (mod.Value == null)
			{
				return new ParameterCommunication(index, index, null, valueLength, type, null);
			}

			// The register number is decoded with an unsigned converter of the modificator's own
			// size and then narrowed to 16 bits.
			var register = Convert.ToUInt16(new UnsignedModbusConverter(mod.Size).Convert(mod.Value));

			return new ParameterCommunication(index, index, register, valueLength, type, conveter);
		}
	}
}
