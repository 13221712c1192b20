using System;
using cyviRix.Framework.Interfaces;
using cyviRix.Prm.BusinessObject;

namespace ApplicationServer.Interfaces
{
    /// <summary>
    /// An EDI transmitter (loaded by its assembly-qualified name, e.g. the Norsavia/DralanoVault one): sends messages
    /// to a clearinghouse or integration hub and downloads its replies and reports. The send and download calls
    /// return false and set errMsg when they fail.
    /// </summary>
    public interface IGenericEDITransmission
    {
        void SetTransmissionSettings(NorsaviaTransmissionSettings settings);

        void SetTestMode(bool isTestMode);

        bool SendData(IDBContext dbContext, Guid claimClearinghouseUid, string message, ref string errMsg);

        /// <summary>Sends the message and waits (timeout in seconds, 0: the default) for the reply, which it returns.</summary>
        string SyncSendDataWithTimeout(IDBContext dbContext, TransmissionConfiguration transmissionConfiguration, string message, ref string errMsg, int timeout);

        bool DownloadData(IDBContext dbContext, Guid claimClearinghouseUid, ref string errMsg);

        /// <summary>One download attempt, without the transmitter's retries.</summary>
        bool DownloadDataNoRetries(IDBContext dbContext, Guid claimClearinghouseUid, ref string errMsg);

        /// <summary>One quick download attempt of what is waiting now (no retries, no waits), for callers that poll.</summary>
        bool DownloadDataNoRetriesFast(IDBContext dbContext, Guid claimClearinghouseUid, ref string errMsg);

        /// <summary>Downloads the clearinghouse's pending reports.</summary>
        void DownloadReports(IDBContext dbContext, Guid claimClearinghouseUid);
    }
}
