/*
 * Common converter description for the autodetect protocol, holding a value type name and a data
 * length.
 */
namespace Jalmenex.GraphicsUtility.Messages.Protocols.AutodetectProtocol.Converter.Models;

public class AutodetectConverterDataBase
{
    public AutodetectConverterDataBase(string valType, int dataLength)
    {
        ValueType = valType;
        DataLength = dataLength;
    }

    public string ValueType { get; }
    public int DataLength { get; }
}
