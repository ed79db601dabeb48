using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;

namespace AACE
{
    /// <summary>
    /// Sets the User-Agent header on every request a client endpoint sends.
    /// </summary>
    public class HttpUserAgentEndpointBehavior : IEndpointBehavior, IClientMessageInspector
    {
        private readonly string userAgent;

        public HttpUserAgentEndpointBehavior(string userAgent)
        {
            this.userAgent = userAgent;
        }

        public object BeforeSendRequest(ref Message request, IClientChannel channel)
        {
            HttpRequestMessageProperty property;
            if (request.Properties.TryGetValue(HttpRequestMessageProperty.Name, out object existing))
                property = (HttpRequestMessageProperty)existing;
            else
            {
                property = new HttpRequestMessageProperty();
                request.Properties.Add(HttpRequestMessageProperty.Name, property);
            }
            property.Headers["User-Agent"] = userAgent;
            return null;
        }

        public void AfterReceiveReply(ref Message reply, object correlationState) { }

        public void ApplyClientBehavior(ServiceEndpoint endpoint, ClientRuntime clientRuntime)
        {
            clientRuntime.MessageInspectors.Add(this);
        }

        public void AddBindingParameters(ServiceEndpoint endpoint, BindingParameterCollection bindingParameters) { }

        public void ApplyDispatchBehavior(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher) { }

        public void Validate(ServiceEndpoint endpoint) { }
    }
}
