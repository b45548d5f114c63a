/*
 * Base for converters whose value depends only on the raw bytes: Update ignores the old value and
 * returns a fresh Convert of the new bytes, so subclasses only need Convert, ConvertBack and
 * ValueType.
 */
#region

using System.Runtime.Serialization;
using CommonMxCommunication.Converters;
using CommonMxCommunication.Interfaces;

#endregion

namespace CommonMxCommunication.Converters
{
	[DataContract]
	public abstract class BaseSimpleTypeConverter : IModbusValueConverter
	{
		public abstract object Convert(byte[] rawValue);
		public abstract byte[] ConvertBack(object value);
	    public object Update(byte[] rawValue, object oldValue)
	    {
	        return Convert(rawValue);
	    }

		public abstract string ValueType{ get; }
	}
}
