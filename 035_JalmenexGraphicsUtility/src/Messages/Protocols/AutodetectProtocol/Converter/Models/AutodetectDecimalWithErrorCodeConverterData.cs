/*
 * Autodetect converter description that adds a map from integer error codes to their display
 * strings.
 */
namespace Jalmenex.GraphicsUtility.Messages.Protocols.AutodetectProtocol.Converter.Models;

public class AutodetectDecimalWithErrorCodeConverterData : AutodetectConverterDataBase
{
    public AutodetectDecimalWithErrorCodeConverterData(string valType, int dataLength,
        Dictionary<int, string> errorCodeStringCollection) : base(valType, dataLength)
    {
        ErrorCodeStringCollection = errorCodeStringCollection;
    }

    public Dictionary<int, string> ErrorCodeStringCollection { get; }
}
