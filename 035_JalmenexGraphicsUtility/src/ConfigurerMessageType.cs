/*
 * Lists the kinds of message exchanged with the graphics utility.
 */
namespace Jalmenex.GraphicsUtility;

public enum ConfigurerMessageType
{
    Parameter,
    UpdatedDevice,
    RemoveDevice,
    WindowSize,
    Start,
    Position,
    CloseChart,
    UpdateDeviceConnection
}
