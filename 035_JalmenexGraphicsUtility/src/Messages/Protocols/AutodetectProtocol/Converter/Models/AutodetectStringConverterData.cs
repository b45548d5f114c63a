/*
 * Autodetect string converter description that adds the set of locale ids it supports.
 */
namespace Jalmenex.GraphicsUtility.Messages.Protocols.AutodetectProtocol.Converter.Models;

public class AutodetectStringConverterData : AutodetectConverterDataBase
{
    public AutodetectStringConverterData(string valType, int dataLength, HashSet<int> locales) : base(valType,
        dataLength)
    {
        Locales = locales;
    }

    public HashSet<int> Locales { get; }
}
