/*
 * Declares the graphics utility channel: start it, query its state, open and activate a chart, and
 * send model messages asynchronously.
 */
using Jalmenex.GraphicsUtility.Models;

namespace Jalmenex.GraphicsUtility.Services;

public interface IGraphicsUtilityCommunicationService
{
    void Start();
    bool IsStarted();
    bool IsConnected();
    bool IsEnabled();

    bool OpenChart(GraphicsCommunicationModelBase initialMessage);

    Task SendMessage(GraphicsCommunicationModelBase data);
    void ActivateChart();
}
