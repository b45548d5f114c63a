/*
 * Newtonsoft.Json converter that reads an IAccessRule member by its "type" field. Only
 * "ContainerSystem" is recognized, and it becomes a ContainerSystemParameter. CanWrite is false,
 * so the serializer writes such values without this converter and never calls WriteJson.
 */
using System;
using Calibration.Configuration.CalibrationTree.Base;
using Calibration.Configuration.CalibrationTree.ContainerSystem;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Calibration.Configuration.JsonConverters
{
    /// <summary>
    /// Конвертер правила доступа к коэффициенту: выбирает класс правила по полю "type"
    /// </summary>
    public class AccessRuleConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(IAccessRule);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
            {
                return null;
            }

            JObject item = JObject.Load(reader);
            // A missing "type" gives null here and falls to the default branch.
            string type = item["type"]?.Value<string>();

            switch (type)
            {
                case "ContainerSystem":
                    // CanConvert matches IAccessRule exactly, so reading the concrete class with
                    // the same serializer does not re-enter this converter, yet the other
                    // converters still apply to nested members.
                    return item.ToObject<ContainerSystemParameter>(serializer);
                default:
                    throw new JsonSerializationException($"Unknown access rule type '{type}'.");
            }
        }

        public override bool CanWrite => false;

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotImplementedException();
        }
    }
}
