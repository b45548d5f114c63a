using CommonMxCommunication.Converters;
using CommonMxCommunication.DeviceStructs;
using CommonMxCommunication.ExtensionMethods;
using CommonMxCommunication.Factories;
using Configurer.CommonObjects.ConfigurationClasses;

namespace CommonMxCommunication.Helpers
{
    /// <summary>
    /// Turns the raw bytes of a modificator into a value of the node's type.
    /// </summary>
    public static class ValueConverter
    {
        /// <summary>
        /// An enum without raw bytes takes its first allowed value.
        /// </summary>
        public static object Convert(byte[] rawValue, ValueTypes valueType, Node node)
        {
            if (valueType == ValueTypes.Enum)
            {
                return new EnumConverter(node, ContainerStringCollection.Strings)
                    .Convert(rawValue ?? new byte[node.Property.EnumLength()]);
            }
            return ConverterFactory.GetConverter((ElementType) valueType, node).Convert(rawValue);
        }
    }
}
