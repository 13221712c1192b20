using System;

namespace cyviRix.Framework.Net
{
    /// <summary>
    /// Told of each remote call a WCF client channel makes (the contract and how long it took).
    /// </summary>
    public interface IDataStoreProfiler
    {
        void CallCompleted(string contract, TimeSpan duration);
    }
}
