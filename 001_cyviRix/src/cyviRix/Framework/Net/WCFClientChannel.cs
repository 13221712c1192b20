using System;
using System.ServiceModel;

namespace cyviRix.Framework.Net
{
    /// <summary>
    /// A client channel of contract T to an application server's net.tcp endpoint ("net.tcp://server:port/" plus the
    /// contract's name). Call is the proxy; WCFConnectionCache hands channels out and takes them back.
    /// </summary>
    public class WCFClientChannel<T> : IDisposable where T : class
    {
        private readonly ChannelFactory<T> _factory;

        public WCFClientChannel(string uri, IDataStoreProfiler profiler = null, TimeSpan? openTimeout = null, TimeSpan? sendTimeout = null, bool longRunning = false)
        {
            Uri = uri;
            Profiler = profiler;
            var binding = new NetTcpBinding(SecurityMode.None) { MaxReceivedMessageSize = int.MaxValue, MaxBufferSize = int.MaxValue };
            binding.ReaderQuotas.MaxArrayLength = int.MaxValue;
            binding.ReaderQuotas.MaxStringContentLength = int.MaxValue;
            if (longRunning)
            {
                binding.SendTimeout = binding.ReceiveTimeout = TimeSpan.FromHours(2);
            }
            if (openTimeout.HasValue) binding.OpenTimeout = openTimeout.Value;
            if (sendTimeout.HasValue) binding.SendTimeout = sendTimeout.Value;
            LongRunning = longRunning;
            _factory = new ChannelFactory<T>(binding, new EndpointAddress(EndpointUri(uri)));
            Call = _factory.CreateChannel();
        }

        /// <summary>A channel with the given send timeout in minutes (-1: no limit).</summary>
        public WCFClientChannel(string uri, IDataStoreProfiler profiler, bool longRunning, int sendTimeoutMinutes)
            : this(uri, profiler, null, sendTimeoutMinutes < 0 ? TimeSpan.MaxValue : TimeSpan.FromMinutes(sendTimeoutMinutes), longRunning)
        {
        }

        /// <summary>The server's base address the channel was made for.</summary>
        public string Uri { get; }

        public IDataStoreProfiler Profiler { get; set; }

        /// <summary>Whether the channel was made with the long timeouts of long-running calls.</summary>
        public bool LongRunning { get; }

        /// <summary>The proxy of the remote service.</summary>
        public T Call { get; private set; }

        /// <summary>The proxy as a context channel, for an OperationContextScope around calls that add message headers.</summary>
        public IContextChannel ContextChannel => (IContextChannel)Call;

        public CommunicationState State => ((ICommunicationObject)Call).State;

        public bool IsUsable => State == CommunicationState.Created || State == CommunicationState.Opened;

        /// <summary>The service's address: the base address followed by the contract's name without its leading I.</summary>
        public static string EndpointUri(string uri)
        {
            string name = typeof(T).Name;
            if (name.Length > 1 && name[0] == 'I' && char.IsUpper(name[1]))
            {
                name = name.Substring(1);
            }
            return uri.TrimEnd('/') + "/" + name;
        }

        /// <summary>Aborts the channel at once (after a fault).</summary>
        public void Abort()
        {
            ((ICommunicationObject)Call).Abort();
            _factory.Abort();
        }

        /// <summary>Closes the channel cleanly, aborting it when it can't be closed.</summary>
        public void Dispose()
        {
            try
            {
                if (State == CommunicationState.Faulted)
                {
                    Abort();
                    return;
                }
                ((ICommunicationObject)Call).Close();
                _factory.Close();
            }
            catch (Exception)
            {
                Abort();
            }
        }
    }
}
