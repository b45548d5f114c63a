/*
 * Window geometry request tagged WindowSize; WindowSizeMessageResolver copies every field
 * one-to-one into a WindowSizeMessage.
 */
namespace Jalmenex.GraphicsUtility.Models
{
    public class ChangeWindowSizeModel : GraphicsCommunicationModelBase
    {
        public ChangeWindowSizeModel(int width, int height, int top, int left, int windowState,bool isExitFromFullScreen) : base(ConfigurerMessageType.WindowSize)
        {
            Width = width;
            Height = height;
            Top = top;
            Left = left;
            // The windowState argument is stored as State, the name the resolver reads and the
            // outgoing message uses.
            State = windowState;
            IsExitFromFullScreen = isExitFromFullScreen;
        }

        public bool IsExitFromFullScreen { get; }
        public int Height { get;  }

        public int Width { get;  }
        public int Top { get;  }
        public int Left { get; }

        public int State { get; }
    }
}
