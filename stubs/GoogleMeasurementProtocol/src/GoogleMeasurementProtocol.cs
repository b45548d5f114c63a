// Stand-in for the GoogleMeasurementProtocol package (an analytics service client): builds the
// requests the callers make and sends nothing.
using System.Collections.Generic;
using System.Threading.Tasks;
using GoogleMeasurementProtocol.Parameters;
using GoogleMeasurementProtocol.Parameters.User;
using GoogleMeasurementProtocol.Requests;

namespace GoogleMeasurementProtocol
{
    /// <summary>
    /// Hands out requests that keep only a hit type and a parameter list the caller fills; the
    /// tracking id stays on the factory.
    /// </summary>
    public class GoogleAnalyticsRequestFactory
    {
        public GoogleAnalyticsRequestFactory(string trackingId)
        {
            TrackingId = trackingId;
        }

        public string TrackingId { get; }

        public IGoogleAnalyticsRequest CreateRequest(string hitType) => new GoogleAnalyticsRequest(hitType);
    }
}

namespace GoogleMeasurementProtocol.Requests
{
    public interface IGoogleAnalyticsRequest
    {
        string HitType { get; }
        List<Parameter> Parameters { get; }
        void Post(ClientId clientId);
        Task PostAsync(ClientId clientId);
    }

    public class GoogleAnalyticsRequest : IGoogleAnalyticsRequest
    {
        public GoogleAnalyticsRequest(string hitType)
        {
            HitType = hitType;
        }

        public string HitType { get; }
        public List<Parameter> Parameters { get; } = new List<Parameter>();

        /// <summary>
        /// Ignores the client id, where the package posts the hit.
        /// </summary>
        public void Post(ClientId clientId)
        {
        }

        public Task PostAsync(ClientId clientId) => Task.FromResult(0);
    }
}

namespace GoogleMeasurementProtocol.Parameters
{
    public abstract class Parameter
    {
        protected Parameter(string value)
        {
            Value = value;
        }

        public string Value { get; }
    }
}

namespace GoogleMeasurementProtocol.Parameters.User
{
    public class ClientId : Parameter
    {
        public ClientId(string value) : base(value) { }
    }
}

namespace GoogleMeasurementProtocol.Parameters.EventTracking
{
    public class EventLabel : Parameter
    {
        public EventLabel(string value) : base(value) { }
    }

    public class EventCategory : Parameter
    {
        public EventCategory(string value) : base(value) { }
    }

    public class EventAction : Parameter
    {
        public EventAction(string value) : base(value) { }
    }
}

namespace GoogleMeasurementProtocol.Parameters.Exceptions
{
    public class ExceptionDescription : Parameter
    {
        public ExceptionDescription(string value) : base(value) { }
    }
}
