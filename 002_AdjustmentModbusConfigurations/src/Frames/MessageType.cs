/*
 * Tells ModbusFrameReader whether a frame is parsed as a request or as a response.
 */
namespace Adjustment.ModbusConfigurations.Frames
{
    public enum MessageType
    {
        Request,
        Response
    }
}
