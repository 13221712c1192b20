using System;

namespace cyviRix.Framework.NeoWrapper
{
    /// <summary>The data store's counts: objects answered from its cache and calls made to the server.</summary>
    public class CountEventArgs : EventArgs
    {
        public CountEventArgs(int cacheCount, int serverCount)
        {
            CacheCount = cacheCount;
            ServerCount = serverCount;
        }

        public int CacheCount { get; private set; }
        public int ServerCount { get; private set; }
    }

    /// <summary>A call from the data store to the server changed state.</summary>
    public class ServerCommunicationEventArgs : EventArgs
    {
        public enum CommunicationState
        {
            Started
        }

        public ServerCommunicationEventArgs(CommunicationState state) { State = state; }

        public CommunicationState State { get; private set; }
    }
}
