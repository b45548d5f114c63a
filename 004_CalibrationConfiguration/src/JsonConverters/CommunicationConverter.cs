/*
 * Reads a parameter's Communication member. The concrete class comes from the converter's Type
 * property, not from the JSON. Any protocol containing "Modbus" gives ModbusCommunication, and
 * "Jalmenex" gives JalmenexCommunication with its data type object built separately. Type must be
 * set on this instance before deserializing; while it is null, every non-null communication
 * throws.
 */
using System;
using System.Linq;
using System.Xml.Serialization;
using Calibration.Configuration.Communications;
using Jalmenex.CommonConfiguration.Communications.JalmenexDataType;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Calibration.Configuration.JsonConverters
{
    /// <summary>
    /// Конвертер связи параметра: класс связи выбирается по протоколу дерева,
    /// который задает CalibrationTreeConverter
    /// </summary>
    public class CommunicationConverter : JsonConverter
    {
        /// <summary>
        /// Протокол дерева калибровки ("Modbus RTU", "Modbus TCP", "Jalmenex")
        /// </summary>
        public string Type { get; set; }

        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(Communication);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
            {
                return null;
            }

            JObject item = JObject.Load(reader);

            // Case-insensitive containment, so both "Modbus RTU" and "Modbus TCP" take this
            // branch.
            if (Type != null && Type.IndexOf("Modbus", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                return item.ToObject<ModbusCommunication>(serializer);
            }

            // An exact, case-sensitive comparison, unlike the Modbus test above.
            if (Type == "Jalmenex")
            {
                // "dtype": { "type": "Float", "size": 4 }; the type is the Jalmenex name of the data type
                var dataType = item["dtype"] as JObject;
                // "dtype" is removed so ToObject ignores it. The data type is then built from the
                // resolved class and assigned afterwards.
                item.Remove("dtype");
                var communication = item.ToObject<JalmenexCommunication>(serializer);
                // Without a "dtype" object, JalmenexDataType keeps whatever value ToObject left
                // it.
                if (dataType != null)
                {
                    // The whole "dtype" object, "type" and "size" included, is deserialized as the
                    // class found for its "type".
                    communication.JalmenexDataType = (JalmenexBase)dataType.ToObject(GetDataType(dataType["type"]?.Value<string>()), serializer);
                }

                return communication;
            }

            throw new JsonSerializationException($"Unknown communication protocol '{Type}'.");
        }

        /// <summary>
        /// Finds a concrete JalmenexBase subclass whose class name, or the TypeName of one of its
        /// XmlType attributes, equals the name, ignoring case. For example, "Float" matches a class
        /// named Float or one marked [XmlType("Float")]. No match throws, which aborts the read.
        /// </summary>
        private static Type GetDataType(string name)
        {
            return typeof(JalmenexBase).Assembly.GetTypes().FirstOrDefault(t =>
                       !t.IsAbstract && typeof(JalmenexBase).IsAssignableFrom(t) &&
                       (string.Equals(t.Name, name, StringComparison.OrdinalIgnoreCase) ||
                        t.GetCustomAttributes(typeof(XmlTypeAttribute), false).Cast<XmlTypeAttribute>()
                            .Any(a => string.Equals(a.TypeName, name, StringComparison.OrdinalIgnoreCase))))
                   ?? throw new JsonSerializationException($"Unknown Jalmenex data type '{name}'.");
        }

        public override bool CanWrite => false;

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotImplementedException();
        }
    }
}
