/*
 * Window position request tagged Position; PositionMessageResolver copies Top and Left unchanged
 * into a PositionMessage.
 */
namespace Jalmenex.GraphicsUtility.Models
{
    public class PositionModel : GraphicsCommunicationModelBase

    {
        public PositionModel(int top, int left) : base(ConfigurerMessageType.Position)
        {
            Top = top;
            Left = left;
        }

        public int Top { get; }
        public int Left { get; }
    }
}
