/*
 * Checks reachability asynchronously and returns true or false.
 */
using System.Threading.Tasks;

namespace Configurer.CommonObjects.Interfaces
{
    public interface IPingSender
    {
        Task<bool> Ping();
    }
}
