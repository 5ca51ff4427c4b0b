using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Configuration;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.Threading;

namespace TelsaDex.App
{
    /// <summary>
    /// Mono's HTTP client hands part of a request's completion to the calling thread's
    /// SynchronizationContext: called from the window thread, which waits for the reply, about one
    /// call in four then hangs until its timeout. The server's client endpoint (.config) sends
    /// each request without that context and puts it back when the reply is in (a failed call
    /// leaves it off; nothing in the program reads it).
    /// </summary>
    public class NoSynchronizationContextBehavior : BehaviorExtensionElement, IEndpointBehavior, IClientMessageInspector
    {
        public override Type BehaviorType
        {
            get { return typeof(NoSynchronizationContextBehavior); }
        }

        protected override object CreateBehavior()
        {
            return new NoSynchronizationContextBehavior();
        }

        public void ApplyClientBehavior(ServiceEndpoint endpoint, ClientRuntime clientRuntime)
        {
            clientRuntime.MessageInspectors.Add(this);
        }

        public object BeforeSendRequest(ref Message request, IClientChannel channel)
        {
            SynchronizationContext context = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(null);
            return context;
        }

        public void AfterReceiveReply(ref Message reply, object correlationState)
        {
            SynchronizationContext.SetSynchronizationContext((SynchronizationContext)correlationState);
        }

        public void AddBindingParameters(ServiceEndpoint endpoint, BindingParameterCollection bindingParameters)
        {
        }

        public void ApplyDispatchBehavior(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher)
        {
        }

        public void Validate(ServiceEndpoint endpoint)
        {
        }
    }
}
