/*
 * Resolves a localization link to text in the configured language. Initialize must run first to
 * store the brand, language and translation tables in static state shared by the whole process.
 * GetName then takes the key from the link and looks it up in the branch chosen by brand and
 * language.
 */
using System;
using System.Linq;
using Calibration.Configuration.LocalizationTree;
using JetBrains.Annotations;

namespace Calibration.Configuration
{
    /// <summary>
    /// Линковщик, который разрешает ссылку имени в значенние поля,
    /// которое привязано под выбранный язык
    /// </summary>
    internal static class ValueLinker
    {
        [CanBeNull]
        public static string DeviceLanguage { get; set; }

        /// <summary>
        /// Language is another name for DeviceLanguage, so setting DeviceLanguage directly also
        /// changes which branch GetName reads.
        /// </summary>
        private static string Language
        {
            get => DeviceLanguage;
            set => DeviceLanguage = value;
        }

        private static string Brand { get; set; }

        private static Localization Localization { get; set; }

        public static void Initialize
        (
            string brand,
            string language,
            Localization localization
        )
        {
            Brand = brand;
            Language = language;
            Localization = localization;
        }

        private static bool CanExecute()
        {
            // Until a non-empty language is set, GetName returns an empty string without reading
            // Brand or Localization.
            return !string.IsNullOrEmpty(DeviceLanguage);
        }

        public static string GetName(string link)
        {
            if (!CanExecute())
            {
                return string.Empty;
            }

            // Keeps the text after the last colon, so "a:b:key" gives "key", and a link with no
            // colon is used whole. A null link throws NullReferenceException.
            string key = link
                .Split(':')
                .Last();

            switch (Brand)
            {
                // For this brand Russian is the base language. Another language is used for the keys
                // its branch holds.
                case "Jalmenex":
                    switch (Language)
                    {
                        case "ru":
                            // The base-language branch is indexed directly, so a key missing from
                            // it throws KeyNotFoundException, even after a fallback.
                            return Localization.Ru.Items[key];
                        case "en":
                            // The fallback is decided per key: a key the branch lacks is taken
                            // from the base language.
                            return Localization.En.Items.TryGetValue(key, out var en) ?
                                en :
                                Localization.Ru.Items[key];
                        case "de":
                            return Localization.De.Items.TryGetValue(key, out var de) ?
                                de :
                                Localization.Ru.Items[key];
                        case "uk":
                            return Localization.Uk.Items.TryGetValue(key, out var uk) ?
                                uk :
                                Localization.Ru.Items[key];
                        default:
                            // An unrecognised language code reads the base branch, the same as ru.
                            return Localization.Ru.Items[key];
                    }

                // For this brand English is the base language. The same per-key fallback rule
                // applies.
                case "brireRen":
                    switch (Language)
                    {
                        case "en":
                            return Localization.En.Items[key];
                        case "ru":
                            return Localization.Ru.Items.TryGetValue(key, out var ru) ?
                                ru :
                                Localization.En.Items[key];
                        case "de":
                            return Localization.De.Items.TryGetValue(key, out var de) ?
                                de :
                                Localization.En.Items[key];
                        case "uk":
                            return Localization.Uk.Items.TryGetValue(key, out var uk) ?
                                uk :
                                Localization.En.Items[key];
                        default:
                            return Localization.En.Items[key];
                    }
                default:
                    // Any other brand throws ArgumentException. That includes null, which is the
                    // case when only DeviceLanguage was set and Initialize never ran.
                    throw new ArgumentException();
            }
        }
    }
}
