/*
 * Converter data with only the data length, used for types that need nothing more.
 */
namespace Jalmenex.GraphicsUtility.Messages.Protocols.JalmenexProtocol.Converter
{
    public class JalmenexParameterConverterData
    {
        public JalmenexParameterConverterData(int size)
        {
            this.Size = size;
        }

        public int Size { get; }
    }
}
