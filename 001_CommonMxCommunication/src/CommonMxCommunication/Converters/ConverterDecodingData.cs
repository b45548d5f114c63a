using System.Collections.Generic;
using System.Globalization;
using Adjustment.CommonMxCommunication.Helpers;

namespace CommonMxCommunication.Converters
{
    // What the chart link (Jalmenex.GraphicsUtility) hands the chart so that it decodes the raw
    // values as these converters do.

    public partial class DecimalWithErrorCodeConveter<T>
    {
        public int DataLength => _dataLength;

        public IDictionary<int, string> Strings => _strings;
    }

    public partial class EnumConverter
    {
        public int DataLength => _dataLength;

        public List<string> Strings => _strings;

        public long MaximumValue => _maximumValue;

        public long MinimumValue => _minimumValue;
    }

    public partial class FixPointConverter
    {
        public int DataLength => _dataLength;
    }

    public partial class FloatModbusConveter
    {
        public int DataLength => _dataLength;
    }

    public partial class StringConverter
    {
        public int DataLength => _dataLength;

        /// <summary>
        /// The code page Convert decodes with under the current UI language.
        /// </summary>
        public IEnumerable<int> Locales
        {
            get
            {
                SupportedLanguages.LanguageToModificator.TryGetValue(CultureInfo.CurrentCulture.TwoLetterISOLanguageName, out var language);
                return new[] { language?.TableCode ?? 1251 };
            }
        }
    }
}
