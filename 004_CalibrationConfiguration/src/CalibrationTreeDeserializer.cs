/*
 * Reads a calibration file as text, checks it against a JSON schema, and only when it conforms
 * deserializes the same text into a calibration tree using four custom converters. The schema is
 * loaded once per instance and reused for every file. A file that parses but breaks the schema
 * yields null instead of an exception.
 */
using System.IO;
using Calibration.Configuration.CalibrationTree;
using Calibration.Configuration.JsonConverters;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Schema;

namespace Calibration.Configuration
{
    public class CalibrationTreeDeserializer : ICalibrationTreeDeserializer
    {
        private JSchema JsonSchema { get; }

        public CalibrationTreeDeserializer()
        {
            // Schema loading runs in the constructor, so a missing or unparsable embedded schema
            // fails creation of the deserializer rather than a later call.
            JsonSchema = new JsonSchemeLoader().Load();
        }

        public CalibrationTree.CalibrationTree DeserializeCalibrationFile(string path)
        {
            using (var sr = File.OpenText(path))
            {
                var data = sr.ReadToEnd();

                // Malformed JSON, or a root that is not an object, throws here instead of
                // returning null.
                JObject json = JObject.Parse(data);
                var isValidJson = json.IsValid(JsonSchema);

                if (isValidJson)
                {
                    JsonConverter[] converters =
                    {
                        new ChannelSettingConverter(),
                        new AccessRuleConverter(),
                        new CommunicationConverter(),
                        new CalibrationTreeConverter()
                };

                    // The raw text is deserialized a second time; the parsed JObject is used only
                    // for the schema check.
                    var result = JsonConvert.DeserializeObject<CalibrationTree.CalibrationTree>(data,
                        new JsonSerializerSettings() { Converters = converters });

                    return result;
                }
                
                // The provider reads null as "not a calibration file" and moves on to the next
                // file.
                return null;
            }
        }
    }
}
