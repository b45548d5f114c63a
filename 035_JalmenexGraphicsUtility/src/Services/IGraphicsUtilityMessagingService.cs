/*
 * Declares conversion of a communication model into a message string for graphics.
 */
using Jalmenex.GraphicsUtility.Models;

namespace Jalmenex.GraphicsUtility.Services;

public interface IGraphicsUtilityMessagingService
{
    string GetMessageToGraphics(GraphicsCommunicationModelBase data);
}
