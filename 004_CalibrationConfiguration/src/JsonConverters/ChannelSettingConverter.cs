/*
 * Reads a ChannelSetting member. It looks in the assembly that declares ChannelSetting for a
 * non-abstract subclass whose name equals the JSON "type" field, ignoring case, and deserializes
 * the object as that class. Classes in other assemblies are never found. The converter only reads.
 */
using System;
using System.Linq;
using Calibration.Configuration.CalibrationTree.Base;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Calibration.Configuration.JsonConverters
{
    /// <summary>
    /// Конвертер настроек канала: выбирает класс настройки по полю "type" (AinH, AinL, ModeWork ...)
    /// </summary>
    public class ChannelSettingConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(ChannelSetting);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
            {
                return null;
            }

            JObject item = JObject.Load(reader);
            string type = item["type"]?.Value<string>();

            // The assembly is scanned on every read, so "ainh" would match a class named AinH. If
            // two classes differ only in case, the first one GetTypes returns is used.
            Type settingType = typeof(ChannelSetting).Assembly.GetTypes().FirstOrDefault(t =>
                !t.IsAbstract && typeof(ChannelSetting).IsAssignableFrom(t) &&
                string.Equals(t.Name, type, StringComparison.OrdinalIgnoreCase));

            if (settingType == null)
            {
                // An unknown or missing type fails the whole deserialization; the setting is not
                // left null.
                throw new JsonSerializationException($"Unknown channel setting type '{type}'.");
            }

            // CanConvert matches ChannelSetting exactly, so deserializing the subclass does not
            // call this converter again.
            return item.ToObject(settingType, serializer);
        }

        public override bool CanWrite => false;

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotImplementedException();
        }
    }
}
