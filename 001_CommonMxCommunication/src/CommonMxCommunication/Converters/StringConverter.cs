/*
 * Converts between raw bytes and text in a code page chosen by the current culture's language.
 * Both directions look up the same table and fall back to code page 1251 when the language is
 * absent. Reading and writing therefore round-trip only under the same culture.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.Serialization;
using Adjustment.CommonMxCommunication.Helpers;
using Jalmenex.Common.Tools.Extensions;
using Jalmenex.Configuration;
using FenleLix.Localization.Properties;
using System.Text;
namespace CommonMxCommunication.Converters
{
    [DataContract]
    public partial class StringConverter : BaseSimpleTypeConverter
    {
        [DataMember]
        private readonly int _dataLength;
        private const string NullTerminatedChar = "\0";

        public StringConverter(int dataLength)
        {
            _dataLength = dataLength;
        }

        public override object Convert(byte[] rawValue)
        {
            int code;
            try
            {
                code = SupportedLanguages.LanguageToModificator[CultureInfo.CurrentCulture.TwoLetterISOLanguageName].TableCode;
            }
            catch (KeyNotFoundException)
            {
                code = 1251;
            }
            // Every raw byte is decoded, trailing zeros included, and ReplaceAll then removes
            // Config.InvalidCharachters from the text.
            return Encoding.GetEncoding(code).GetString(rawValue.ToArray())
                           .ReplaceAll(Config.InvalidCharachters, "");
        }

        public override byte[] ConvertBack(object value)
        {
            int code;
            try
            {
                code = SupportedLanguages.LanguageToModificator[CultureInfo.CurrentCulture.TwoLetterISOLanguageName].TableCode;
            }
            catch (KeyNotFoundException)
            {
                code = 1251;
            }
            byte[] strBytes = Encoding.GetEncoding(code).GetBytes((string)value);
            // Shorter encodings are padded with zero bytes up to _dataLength, so "ab" with length
            // 4 becomes {a, b, 0, 0}. Longer encodings are returned at full length without being
            // cut.
            if (strBytes.Length < _dataLength)
            {
                var missingNullBytes = new byte[_dataLength - strBytes.Length];
                for (int i = 0; i < missingNullBytes.Length; i++)
                {
                    missingNullBytes[i] = 0;
                }
                strBytes = strBytes.Concat(missingNullBytes).ToArray();
            }
            return strBytes;
        }

        public override string ValueType => string.Format("{0} {1}", Resources.ConfigurationProtocol_StringValueType,
            _dataLength*8);
    }
}
