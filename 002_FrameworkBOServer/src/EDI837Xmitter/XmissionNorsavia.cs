using System;
using ApplicationServer.Interfaces;
using AppService.Core.Models.NotificationService;
using cyviRix.Framework.Interfaces;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Util.Norsavia;
using Neo.Core;

namespace EDI837Xmitter
{
    /// <summary>
    /// The Norsavia (DralanoVault) transmitter, loaded by name ("EDI837Xmitter.XmissionNorsavia, EDI837Xmitter"): it
    /// hands a message to the integration engine as a request for the transmission's service (the configuration's
    /// TransmissionType), from the configuration's mailbox (NorsaviaClientID); a synchronous send posts to the sync
    /// address (the test one in test mode) and returns the engine's reply, an asynchronous one posts to the vault's
    /// address. Downloading a clearinghouse mailbox goes through the downloader and download processor that the
    /// configuration names by type (NorsaviaDownloaderAQN, NorsaviaDownloadProcessorAQN); neither is in this code, so
    /// a download is refused by name.
    /// </summary>
    public class XmissionNorsavia : IGenericEDITransmission
    {
        private readonly string _messageType;
        private NorsaviaTransmissionSettings _settings;
        private bool _isTestMode;

        public XmissionNorsavia() : this(GenericEDITransmissionInfo.TransmissionType._837)
        {
        }

        public XmissionNorsavia(GenericEDITransmissionInfo.TransmissionType messageType)
        {
            _messageType = messageType.ToString();
        }

        public XmissionNorsavia(string messageType)
        {
            _messageType = messageType;
        }

        public XmissionNorsavia(GenericEDITransmissionInfo.TransmissionType messageType, Guid hl7PartnerUid) : this(messageType)
        {
        }

        public void SetTransmissionSettings(NorsaviaTransmissionSettings settings)
        {
            _settings = settings;
        }

        public void SetTestMode(bool isTestMode)
        {
            _isTestMode = isTestMode;
        }

        public bool SendData(IDBContext dbContext, Guid claimClearinghouseUid, string message, ref string errMsg)
        {
            using (ObjectContext context = dbContext.GetObjectContext("XmissionNorsavia.SendData"))
            {
                TransmissionConfiguration tc = _settings?.TransmissionConfiguration
                    ?? new TransmissionConfigurationFactory(context).FindFirst("TransmissionType = {0}", _messageType);
                if (tc == null)
                {
                    errMsg = "Unable to find TransmissionConfiguration for TransmissionType = " + _messageType;
                    return false;
                }
                return Post(tc, tc.DralanoVaultURL, message, true, ref errMsg) != null;
            }
        }

        public string SyncSendDataWithTimeout(IDBContext dbContext, TransmissionConfiguration transmissionConfiguration, string message, ref string errMsg, int timeout)
        {
            bool testMode = _isTestMode || transmissionConfiguration.TestMode;
            string url = testMode && !string.IsNullOrEmpty(transmissionConfiguration.TestDralanoVaultSyncURL)
                ? transmissionConfiguration.TestDralanoVaultSyncURL
                : transmissionConfiguration.DralanoVaultSyncURL;
            return Post(transmissionConfiguration, url, message, false, ref errMsg, timeout);
        }

        public bool DownloadData(IDBContext dbContext, Guid claimClearinghouseUid, ref string errMsg)
        {
            throw NoDownloader();
        }

        public bool DownloadDataNoRetries(IDBContext dbContext, Guid claimClearinghouseUid, ref string errMsg)
        {
            throw NoDownloader();
        }

        public bool DownloadDataNoRetriesFast(IDBContext dbContext, Guid claimClearinghouseUid, ref string errMsg)
        {
            throw NoDownloader();
        }

        public void DownloadReports(IDBContext dbContext, Guid claimClearinghouseUid)
        {
            throw NoDownloader();
        }

        private static NotSupportedException NoDownloader()
        {
            return new NotSupportedException("XmissionNorsavia: the mailbox download needs the configured Norsavia downloader and download processor, which are not part of this code.");
        }

        /// <summary>Posts the message and returns the engine's reply (null, with errMsg set, when it fails).</summary>
        private string Post(TransmissionConfiguration tc, string url, string message, bool async, ref string errMsg, int timeout = 0)
        {
            if (string.IsNullOrEmpty(url))
            {
                errMsg = "No DralanoVault address is configured for TransmissionType = " + tc.TransmissionType;
                return null;
            }
            var request = new RequestDto
            {
                Async = async,
                Service = tc.TransmissionType,
                Method = "POST",
                Body = message,
                NorsaviaClientId = tc.NorsaviaClientID,
                Enviroment = _isTestMode || tc.TestMode ? "TEST" : "PROD"
            };
            try
            {
                var send = new NorsaviaService().SendNorsaviaMessage(request, url, url);
                if (timeout > 0 && !send.Wait(TimeSpan.FromSeconds(timeout)))
                {
                    errMsg = "DralanoVault did not answer within " + timeout + " seconds";
                    return null;
                }
                var response = send.Result;
                string reply = response.Content.ReadAsStringAsync().Result;
                if (!response.IsSuccessStatusCode)
                {
                    errMsg = "DralanoVault answered " + (int)response.StatusCode + " " + reply;
                    return null;
                }
                return reply;
            }
            catch (AggregateException ex)
            {
                errMsg = ex.InnerException?.Message ?? ex.Message;
                return null;
            }
        }
    }
}
