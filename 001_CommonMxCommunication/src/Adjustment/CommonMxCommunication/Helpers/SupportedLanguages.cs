using System.Collections.Generic;

namespace Adjustment.CommonMxCommunication.Helpers
{
    /// <summary>
    /// Класс для задания поддеживаемых языков
    /// </summary>
    internal static class SupportedLanguages
    {
        /// <summary>
        /// Initializes static members of the <see cref="SupportedLanguages"/> class.
        /// </summary>
        static SupportedLanguages()
        {
            // Each language maps to a protocol modificator code and the code page its text is
            // encoded with; English and German share code page 850 but keep separate modificators.
            LanguageToModificator = new Dictionary<string, ModificatorToAscii>
            {
                {"en", new ModificatorToAscii(0x81, 850)},
                {"ru", new ModificatorToAscii(0x82, 1251)},
                { "de", new ModificatorToAscii(0x83, 850) }
            };
        }

        /// <summary>
        /// Gets соответствующий язык модификатору из протокола
        /// для корректной работы текста в Ассемблере
        /// </summary>
        public static IReadOnlyDictionary<string, ModificatorToAscii> LanguageToModificator { get; private set; }
    }

    /// <summary>
    /// Описывает number table в соответствии с кодировкой и номер модификатора протокола
    /// </summary>
    internal class ModificatorToAscii
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ModificatorToAscii"/> class.
        /// Описывает number table в соответствии с кодировкой и номер модификатора протокола
        /// </summary>
        /// <param name="modificator">
        /// The modificator.
        /// </param>
        /// <param name="tableCode">
        /// The table code.
        /// </param>
        public ModificatorToAscii(int modificator, int tableCode)
        {
            // Code page number used to encode text for this language.
            TableCode = tableCode;
            // Protocol modificator value that marks text in this language.
            Modificator = modificator;
        }

        /// <summary>
        /// Gets the table code.
        /// </summary>
        public int TableCode { get; private set; }

        /// <summary>
        /// Gets the modificator.
        /// </summary>
        public int Modificator { get; private set; }
    }
}
