using System;
using System.ServiceModel;

namespace cyviRix.Framework.Net
{
    /// <summary>
    /// For the length of a using block, hooks handlers to the Faulted and Closed events of the channel the current WCF
    /// call came in on, so long server work notices a client that went away; outside a WCF call it does nothing.
    /// </summary>
    public class WCFChannelOperationContext : IDisposable
    {
        private readonly IContextChannel _channel;
        private readonly EventHandler _faulted;
        private readonly EventHandler _closed;

        public WCFChannelOperationContext(EventHandler faulted, EventHandler closed)
        {
            _channel = OperationContext.Current?.Channel;
            _faulted = faulted;
            _closed = closed;
            if (_channel != null)
            {
                if (_faulted != null) _channel.Faulted += _faulted;
                if (_closed != null) _channel.Closed += _closed;
            }
        }

        public void Dispose()
        {
            if (_channel != null)
            {
                if (_faulted != null) _channel.Faulted -= _faulted;
                if (_closed != null) _channel.Closed -= _closed;
            }
        }
    }
}
