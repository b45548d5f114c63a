/*
 * Converts a ChangeWindowSizeModel into WindowSizeMessage JSON; IsDataSatisfied matches the
 * WindowSize tag.
 */
using Newtonsoft.Json;
using Jalmenex.GraphicsUtility.Models;
using Jalmenex.GraphicsUtility.Services;

namespace Jalmenex.GraphicsUtility.WindowSizeMessages
{
    public class WindowSizeMessageResolver : IConfigurerMessageResolver
    {

        public string GetMessage(GraphicsCommunicationModelBase data)
        {
            // Another model class carrying the WindowSize tag yields an empty string rather than
            // JSON.
            if (!(data is ChangeWindowSizeModel changeSizeModel)) 
            {
                return string.Empty;
            }
            
            // All six values are copied unchanged, e.g. Width 800 and Height 600 stay 800 and 600.
            var message = new WindowSizeMessage(changeSizeModel.Width, changeSizeModel.Height, changeSizeModel.Top, changeSizeModel.Left, changeSizeModel.State,changeSizeModel.IsExitFromFullScreen);
            var json = JsonConvert.SerializeObject(message);
            return json;
        }
        
        public bool IsDataSatisfied(GraphicsCommunicationModelBase data)
        {
            return data.ConfigurerMessageType == ConfigurerMessageType.WindowSize;
        }
    }
}
