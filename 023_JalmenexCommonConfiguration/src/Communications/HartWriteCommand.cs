/*
 * Lists the five HART write commands; HartCommunication defaults to Command34.
 */
namespace Jalmenex.CommonConfiguration.Communications
{
    public enum HartWriteCommand
    {
        Command34,
        Command35,
        Command40,
        Command44,
        Command47
    }
}
