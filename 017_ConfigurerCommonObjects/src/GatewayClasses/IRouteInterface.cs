/*
 * A route item that can also be given an error message.
 */
namespace Configurer.CommonObjects.GatewayClasses
{
    public interface IRouteInterface: IRouteItem
    {
        void SetErrorMessage(string message);
    }
}
