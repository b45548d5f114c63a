using System.Collections.Generic;
using System.IO;
using Calibration.Configuration.LocalizationTree;
using Newtonsoft.Json.Linq;

namespace Calibration.Configuration
{
    /// <summary>
    /// Читает файл переводов вида
    /// { "brand": "Jalmenex", "ru": { "key": "текст" }, "en": { "key": "text" }, "de": {...}, "uk": {...} }
    /// и передает его в ValueLinker. Файл без "brand" переводами не считается.
    /// </summary>
    public class LocalizationDeserializer : ILocalizationDeserializer
    {
        public void Deserialize(string path)
        {
            JObject json = JObject.Parse(File.ReadAllText(path));

            string brand = json.Value<string>("brand") ?? throw new InvalidDataException(path);

            var localization = new Localization();
            Fill(localization.En, json["en"]);
            Fill(localization.Ru, json["ru"]);
            Fill(localization.De, json["de"]);
            Fill(localization.Uk, json["uk"]);

            ValueLinker.Initialize(brand, ValueLinker.DeviceLanguage, localization);
        }

        private static void Fill(LocalizationBranch branch, JToken items)
        {
            if (items != null)
            {
                branch.Items = items.ToObject<Dictionary<string, string>>();
            }
        }
    }
}
