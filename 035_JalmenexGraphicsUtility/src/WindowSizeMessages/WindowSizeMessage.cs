/*
 * Window geometry message tagged WindowSize, mirroring ChangeWindowSizeModel field for field, so
 * both must change together when a field is added.
 */
namespace Jalmenex.GraphicsUtility.WindowSizeMessages
{
    public class WindowSizeMessage : ConfigurerMessageBase
    {
        public WindowSizeMessage(int width, int height, int top, int left,int state,bool isExitFromFullScreen) : base(ConfigurerMessageType.WindowSize)
        {
            Width = width;
            Height = height;
            Top = top;
            Left = left;
            // State is passed through as an integer; nothing here checks its range.
            State = state;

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
