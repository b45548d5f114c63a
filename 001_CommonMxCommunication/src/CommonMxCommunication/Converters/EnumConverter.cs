/*
 * Turns the raw bytes of an enumeration node into an EnumValue, which carries the list of allowed
 * values and the selected one. The constructor fixes the allowed range and the optional labels
 * once from the node's property and modificators. Convert rebuilds the full list on every call.
 * Update keeps the list of an existing EnumValue and only selects a new entry. ConvertBack writes
 * the selected number back in the node's byte length.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using CommonMxCommunication.Converters;
using Configurer.CommonObjects.ConfigurationClasses;
using Configurer.CommonObjects.ValueTypes;
using Jalmenex.Common.Tools.Logging;
using FenleLix.Localization.Properties;
using CommonMxCommunication.DeviceStructs;
using CommonMxCommunication.Exceptions;
using CommonMxCommunication.ExtensionMethods;
using CommonMxCommunication.Interfaces;

#endregion

namespace CommonMxCommunication.Converters
{
	[DataContract]
	public partial class EnumConverter : IModbusValueConverter
	{
		/// <summary>
		/// Lowest raw number of the range; 0 unless a MinValue modificator gives another value.
		/// </summary>
		[DataMember]
		private readonly long _minimumValue;

		/// <summary>
		/// Highest raw number of the range, starting at 2^ValueSize - 1 and lowered only by a
		/// MaxValue modificator.
		/// </summary>
		[DataMember]
		private readonly long _maximumValue;

		/// <summary>
		/// Byte length of the enum value, rounded up from its bit size; it can be 0 when the bit
		/// size is 0.
		/// </summary>
		[DataMember]
		private readonly int _dataLength;

		/// <summary>
		/// One label per value from minimum to maximum, or null when no labels were taken. It is
		/// not a data member, so a serialized copy has no labels and Convert falls back to numbers.
		/// </summary>
		private readonly List<string> _strings;

        public EnumConverter(Node node, IReadOnlyList<string> strings)
		{
			var size = node.Property.EnumSize();
		    _dataLength = node.Property.EnumLength();

			_minimumValue = 0;
			_maximumValue = size - 1;
            // NodeModificator is a struct, so a missing modificator comes back as a default
            // instance with a null Value, which is what the checks below test.
            var mod = node.Modificators.FirstOrDefault(modificator => modificator.Header == ModificatorsValues.MaxValue);
			var val = node.Modificators.FirstOrDefault(modificator => modificator.Header == ModificatorsValues.MinValue);
            var stringsReference = node.Modificators.FirstOrDefault(modificator => modificator.Header == ModificatorsValues.StringValueNumber);

			if (mod.Value != null)
			{
			    var maxValueModificatorConverter = new UnsignedModbusConverter(_dataLength);
                // The modificator can only lower the maximum, and never below 1. With ValueSize 3
                // the maximum starts at 7: a MaxValue of 5 gives 5, 0 gives 1 and 10 stays 7.
                _maximumValue = Math.Min(_maximumValue,Math.Max(System.Convert.ToInt32(maxValueModificatorConverter.Convert(mod.Value)),1));
			}

            if (val.Value != null)
			{
				var minValueModificatorConverter = new UnsignedModbusConverter(_dataLength);
                // The minimum is taken as given and is not compared with the maximum.
                _minimumValue = System.Convert.ToUInt32( minValueModificatorConverter.Convert(val.Value));
			}

			// Labels are used only when the shared string list reaches index maximum plus the
			// reference offset. Otherwise _strings stays null and the values are shown as numbers.
			if (stringsReference.Value != null && strings.Count> _maximumValue+BitConverter.ToUInt16(stringsReference.Value,0))
			{
				_strings = new List<string>();
				UInt16 reference = BitConverter.ToUInt16(stringsReference.Value, 0);
				for(long i = _minimumValue;i <= _maximumValue; i++  )
				{
					// Label i is the string at reference + minimum + i, so the label index lines
					// up with the entry index in Convert.
					_strings.Add(strings[(int)(i + reference)]);
				}

			}
		}

		public object Convert(byte[] rawValue)
		{
            var possibleValues= new List<Configurer.CommonObjects.ValueTypes.Enum>();
			// Builds max-min+1 entries, at least one, each valued with the raw number it stands for
			// (min + i). Out-of-range raw values fall back to the first entry.
			for (int i = 0; i < Math.Max(_maximumValue-_minimumValue+1,(int) 1); i++)
			{
                // Without labels the shown text is the index i, not the raw number minimum + i
                // that the entry stores.
                possibleValues.Add(new Configurer.CommonObjects.ValueTypes.Enum(_strings==null?i.ToString(): _strings[i],(int)(_minimumValue + i)));
				
			}
            var unsignedConverter = new UnsignedModbusConverter(rawValue.Length);
            // Decoding uses the length of rawValue, not _dataLength. For example, with minimum 2 a
            // raw value of 4 gives index 2, whose entry stores 4.
            var enumValue = System.Convert.ToInt32(unsignedConverter.Convert(rawValue))-_minimumValue;
            if (enumValue > possibleValues.Count - 1 || enumValue < 0)
			{
				enumValue = 0;
			}
            return new EnumValue(possibleValues, possibleValues[(int)enumValue], 0);
        }

		public byte[] ConvertBack(object value)
		{
            // Only the stored number of the selected entry is written back; its label plays no
            // part.
            var v = (EnumValue)value; 
            // A zero length is widened to one byte so the converter still writes something.
            var unsignedConverter = new UnsignedModbusConverter(_dataLength == 0 ? 1 : _dataLength);

			return unsignedConverter.ConvertBack((ulong)v.SelectedValue.Value);
		}

	    public object Update(byte[] rawValue, object oldValue)
	    {
	        try
	        {
	            var oldEnum = (EnumValue) oldValue;
                var unsignedConverter = new UnsignedModbusConverter(rawValue.Length);
	            // First throws InvalidOperationException when no entry has this raw number. So
	            // unlike Convert, an out-of-range value is not mapped to the first entry here.
	            var newEnumValue = oldEnum.ElementPossibleValues.First(en => en.Value == System.Convert.ToInt32(unsignedConverter.Convert(rawValue)));
				return new EnumValue(oldEnum.ElementPossibleValues, newEnumValue, 0);
	        }
	        catch (InvalidOperationException ex)
	        {
                // The raw bytes and the data length are logged before the failure is rethrown as a
                // ConvertingToConfigFormatException.
                JalmenexLogging.LogErrorException(typeof (EnumConverter), nameof(Update), "Device value" + BitConverter.ToString(rawValue), ex, _dataLength.ToString());
	            throw new ConvertingToConfigFormatException(ex);
            }
	    }

	    /// <summary>
	    /// The label ends with the number of allowed values, maximum - minimum + 1.
	    /// </summary>
	    public string ValueType => $"{Resources.ConfigurationProtocol_EnumValueType} { _maximumValue-_minimumValue+1}";
	}
}
