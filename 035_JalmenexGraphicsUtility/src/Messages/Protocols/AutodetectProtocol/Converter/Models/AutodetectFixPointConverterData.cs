/*
 * Autodetect fixed-point converter description that adds the position of the decimal point.
 */
namespace Jalmenex.GraphicsUtility.Messages.Protocols.AutodetectProtocol.Converter.Models;

public class AutodetectFixPointConverterData : AutodetectConverterDataBase
{
    public AutodetectFixPointConverterData(string valType, int dataLength, int pointPos) : base(valType, dataLength)
    {
        PointPosition = pointPos;
    }

    public int PointPosition { get; }
}
