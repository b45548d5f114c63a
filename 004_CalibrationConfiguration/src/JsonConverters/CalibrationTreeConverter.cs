using System;
using Calibration.Configuration.CalibrationTree;
using JetBrains.Annotations;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Calibration.Configuration.JsonConverters
{
    /// <summary>
    /// Конвертер для калибровки
    /// Задает дискриминатор для выбора протокола связи 
    /// </summary>
    /// 
    public class CalibrationTreeConverter : JsonConverter
    {
        /// <summary>
        /// Set while ReadJson reads the tree body, so the ToObject call below does not recurse
        /// into this converter.
        /// </summary>
        private bool _wasConverted;

        public override bool CanConvert(Type objectType)
        {
            // Returns false while a tree is being read, so the body falls back to default
            // deserialization.
            return objectType == typeof(CalibrationTree.CalibrationTree) && !_wasConverted;
        }

        [CanBeNull]
        public override object ReadJson
        (
            JsonReader reader,
            Type objectType,
            object existingValue,
            JsonSerializer serializer
        )
        {
            JObject item = JObject.Load(reader);

            // The protocol must be set on the CommunicationConverter before the tree's body is
            // deserialized. That converter uses it to pick the concrete Communication type.
            foreach (JsonConverter converter in serializer.Converters)
            {
                if (converter is CommunicationConverter)
                {
                    if (item.TryGetValue("protocol", StringComparison.InvariantCulture, out JToken token))
                    {
                        (converter as CommunicationConverter).Type = item["protocol"].Value<string>();
                    }
                    else
                    {
                        // If a CommunicationConverter is registered and "protocol" is missing, the
                        // whole tree reads as null and the flag stays unset.
                        return null;
                    }
                }
            }

            // Setting the flag before ToObject keeps this converter from being chosen again for
            // the same type.
            _wasConverted = true;
            try
            {
                return item.ToObject<CalibrationTree.CalibrationTree>(serializer);
            }
            finally
            {
                _wasConverted = false;
            }
        }

        /// <summary>
        /// Read-only converter, so serialization uses the default writer and WriteJson is never
        /// reached.
        /// </summary>
        public override bool CanWrite => false;

        public override void WriteJson
        (
            JsonWriter writer,
            object value,
            JsonSerializer serializer
        )
        {
            throw new NotImplementedException();
        }
    }
}
