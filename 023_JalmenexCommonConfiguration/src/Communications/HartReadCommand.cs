/*
 * Lists the four HART read commands; HartCommunication defaults to Command0.
 */
namespace Jalmenex.CommonConfiguration.Communications
{
    public enum HartReadCommand
    {
        Command0,
        Command1,
        Command2,
        Command15
    }
}
