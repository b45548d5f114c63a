/*
 * Fills a shared buffer from a device reply and reports whether parsing succeeded.
 */
using Communication.HartLite;

namespace Jalmenex.Common.HartConfigurations.Interfaces
{
    public interface IResponseParser
    {
        bool ParseResponse(CommandResult response, ISharedBuffer sharedReadBuffer);
    }
}
