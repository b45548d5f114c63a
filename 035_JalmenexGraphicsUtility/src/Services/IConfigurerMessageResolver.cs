/*
 * Internal resolver contract: test whether a model is handled, then turn it into a message string.
 */
using Jalmenex.GraphicsUtility.Models;

namespace Jalmenex.GraphicsUtility.Services;

internal interface IConfigurerMessageResolver
{
    string GetMessage(GraphicsCommunicationModelBase data);
    bool IsDataSatisfied(GraphicsCommunicationModelBase data);
}
