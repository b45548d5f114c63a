/*
 * Autodetect enum converter description that adds a minimum and a maximum value and the list of
 * value strings, whose entries may be null.
 */
namespace Jalmenex.GraphicsUtility.Messages.Protocols.AutodetectProtocol.Converter.Models;

public class AutodetectEnumConverterData : AutodetectConverterDataBase
{
    public AutodetectEnumConverterData(string valType, int dataLength, long minValue, long maxValue,
        List<string?> strings) : base(valType, dataLength)
    {
        MaxValue = maxValue;
        MinValue = minValue;
        Strings = strings;
    }

    public long MinValue { get; set; }
    public long MaxValue { get; set; }
    public List<string?> Strings { get; set; }
}
