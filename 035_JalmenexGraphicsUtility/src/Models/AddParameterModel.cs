/*
 * Request tagged Parameter that pairs a Device with a Parameter; resolvers pick a model by this
 * tag and then read both objects.
 */
using Configurer.CommonObjects.ConfigurationClasses;
using Configurer.CommonObjects.ProjectClasses;

namespace Jalmenex.GraphicsUtility.Models
{
    public class AddParameterModel : GraphicsCommunicationModelBase
    {
        public AddParameterModel(Device device, Parameter parameter) : base(ConfigurerMessageType.Parameter)
        {
            Device = device;
            Parameter = parameter;
        }
        public Device Device { get; }
        public Parameter Parameter { get; }
    }
}
