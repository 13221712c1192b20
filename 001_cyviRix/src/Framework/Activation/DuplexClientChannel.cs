using System;
using System.ServiceModel;

namespace Framework.Activation
{
    /// <summary>
    /// A duplex net.tcp channel of contract T to the given address, with the callback object answering the service's
    /// callbacks. Call is the proxy. Relay (service bus) addresses need the relay binding, which isn't available here.
    /// </summary>
    public class DuplexClientChannel<T> : IDisposable where T : class
    {
        private readonly DuplexChannelFactory<T> _factory;

        public DuplexClientChannel(object callback, string address, bool useRelay = false)
        {
            if (useRelay)
            {
                throw new NotSupportedException("DuplexClientChannel: relay binding (service bus) to " + address);
            }
            var binding = new NetTcpBinding(SecurityMode.None) { MaxReceivedMessageSize = int.MaxValue };
            _factory = new DuplexChannelFactory<T>(new InstanceContext(callback), binding, new EndpointAddress(address));
            Call = _factory.CreateChannel();
        }

        /// <summary>The proxy of the remote service.</summary>
        public T Call { get; private set; }

        public CommunicationState State => ((ICommunicationObject)Call).State;

        public void Close()
        {
            ((ICommunicationObject)Call).Close();
            _factory.Close();
        }

        public void Abort()
        {
            ((ICommunicationObject)Call).Abort();
            _factory.Abort();
        }

        /// <summary>Closes the channel, aborting it when it is faulted or can't be closed.</summary>
        public void Dispose()
        {
            try
            {
                if (State == CommunicationState.Faulted)
                {
                    Abort();
                    return;
                }
                if (State != CommunicationState.Closed)
                {
                    Close();
                }
            }
            catch (Exception)
            {
                Abort();
            }
        }
    }
}
