using System.Collections.Generic;
using System.IO;
using System.Linq;
using Calibration.Configuration.LocalizationTree;
using FenleLix.Brand.Properties;
using Newtonsoft.Json.Linq;

namespace Calibration.Configuration
{
    /// <summary>
    /// Читает файл переводов вида
    /// { "ru": { "key": "текст" }, "en": { "key": "text" }, "de": {...}, "uk": {...} }
    /// и передает его в ValueLinker с брендом сборки. Файл с другими полями переводами не считается.
    /// </summary>
    public class LocalizationDeserializer : ILocalizationDeserializer
    {
        private static readonly string[] Branches = { "en", "ru", "de", "uk" };

        public void Deserialize(string path)
        {
            JObject json = JObject.Parse(File.ReadAllText(path));

            if (!json.HasValues || json.Properties().Any(property => !Branches.Contains(property.Name)))
            {
                throw new InvalidDataException(path);
            }

            var localization = new Localization();
            Fill(localization.En, json["en"]);
            Fill(localization.Ru, json["ru"]);
            Fill(localization.De, json["de"]);
            Fill(localization.Uk, json["uk"]);

            ValueLinker.Initialize(Resources.CompanyShortName, ValueLinker.DeviceLanguage, localization);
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
