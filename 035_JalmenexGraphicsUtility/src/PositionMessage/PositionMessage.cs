/*
 * Outgoing position message tagged Position; Top and Left are serialized next to the type tag.
 */
namespace Jalmenex.GraphicsUtility.PositionMessage
{
    public class PositionMessage : ConfigurerMessageBase

    {
        public PositionMessage(int top, int left) :base(ConfigurerMessageType.Position)
        {
            Top = top;
            Left = left;
        }

        public int Top { get; }
        public int Left { get; }
    }
}
