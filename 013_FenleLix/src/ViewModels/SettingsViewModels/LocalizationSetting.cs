/*
 * Offers the interface language among four cultures and keeps the choice in application settings.
 * At construction it uses the stored culture, or the current UI culture's two-letter name when
 * none is stored. That value becomes both the selection and the saved baseline. The setting is
 * changed when the selection differs from the baseline ignoring case. Saving writes the selection
 * and persists the settings.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using FenleLix.Localization.Properties;
using FenleLix.Properties;

namespace FenleLix.ViewModels.SettingsViewModels
{
    /// <summary>
    /// Язык интерфейса: kept in <see cref="Settings.CurrentCulture"/> and read at start, so a change
    /// takes effect after a restart.
    /// </summary>
    public class LocalizationSetting : ISetting
    {
        public LocalizationSetting()
        {
            Languages = new Dictionary<string, string>
            {
                { "ru", Resources.LanguageRu },
                { "en", Resources.LanguageEn },
                { "de", Resources.LanguageDe },
                { "uk", Resources.LanguageUk }
            };
            // When nothing is stored and the UI culture is outside the list, for example fr, the
            // selection holds a name that is missing from Languages.
            var current = string.IsNullOrEmpty(Settings.Default.CurrentCulture)
                ? CultureInfo.CurrentUICulture.TwoLetterISOLanguageName
                : Settings.Default.CurrentCulture;
            _savedLanguage = SelectedLanguage = current;
        }

        private readonly string _savedLanguage;

        public string Caption => Resources.LocalizationSettingTxt;
        public string ChooseLanguageText => Resources.LocalizationSettingChooselanguageTxt;
        public string WarningText => Resources.LocalizationSettingWarningTxt;

        /// <summary>
        /// Culture name to the language's title.
        /// </summary>
        public Dictionary<string, string> Languages { get; }
        public string SelectedLanguage { get; set; }

        public bool IsChanged => !string.Equals(SelectedLanguage, _savedLanguage, StringComparison.OrdinalIgnoreCase);
        /// <summary>
        /// Every language change needs a restart, so Apply in SettingsViewModel sends it through
        /// the restart action.
        /// </summary>
        public bool IsNeedToRestart => IsChanged;

        public void SaveChanged()
        {
            Settings.Default.CurrentCulture = SelectedLanguage;
            Settings.Default.Save();
        }
    }
}
