/*
 * Sends and receives EDI messages over HTTP for one transmission type per instance. Each call
 * resolves a TransmissionConfiguration through FindConfiguration, unless one is passed in. Call
 * then wraps the message in a RequestDto and returns the reply, or null with errMsg set. Settings
 * and test mode are read at call time, so they must be set first. Downloads parse the reply as XML
 * and save one row per message.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using ApplicationServer.Interfaces;
using AppService.Core.Models.NotificationService;
using cyviRix.Framework.Interfaces;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Util.Norsavia;
using Neo.Core;

namespace EDI837Xmitter
{
    /// <summary>
    /// The Norsavia (DralanoVault) transmitter that NorsaviaUtil loads by name (NorsaviaUtil.AQN). Every call is the
    /// product's own envelope to the integration engine: a RequestDto for the transmission's service (the
    /// configuration's TransmissionType) from its mailbox (NorsaviaClientID), posted through NorsaviaService.
    /// A synchronous message goes to the configuration's DralanoVaultSyncURL (TestDralanoVaultSyncURL in test mode)
    /// and the engine's reply is returned; a queued one (Async) goes to DralanoVaultURL. A download is a request for
    /// the mailbox's "inbound" resource at DralanoVaultURL; the engine answers a &lt;messages&gt; document and each
    /// message is kept as an unprocessed TransmissionData row.
    /// </summary>
    public class XmissionNorsavia : IGenericEDITransmission
    {
        /// <summary>
        /// Null with the parameterless constructor, so the type lookup in FindConfiguration then
        /// yields nothing.
        /// </summary>
        private readonly string _transmissionType;
        /// <summary>
        /// When set, FindConfiguration uses only this configuration and never falls back to the
        /// clearinghouse or type.
        /// </summary>
        private NorsaviaTransmissionSettings _settings;
        /// <summary>
        /// ORed with the configuration's TestMode; either flag selects the test sync URL and the
        /// TEST environment.
        /// </summary>
        private bool _isTestMode;

        public XmissionNorsavia()
        {
        }

        public XmissionNorsavia(GenericEDITransmissionInfo.TransmissionType transmissionType)
        {
            // Stores the enum member's name; for example, member X becomes "X", which is matched
            // against the TransmissionType column.
            _transmissionType = transmissionType.ToString();
        }

        public XmissionNorsavia(string transmissionType)
        {
            _transmissionType = transmissionType;
        }

        public XmissionNorsavia(GenericEDITransmissionInfo.TransmissionType transmissionType, Guid hl7PartnerUid)
            : this(transmissionType)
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

        public string SyncSendDataWithTimeout(IDBContext dbContext, TransmissionConfiguration transmissionConfiguration, string message, ref string errMsg, int timeout)
        {
            // For example, an instance flag of false with a configuration TestMode of true still
            // picks the test sync URL.
            string url = _isTestMode || transmissionConfiguration.TestMode ? transmissionConfiguration.TestDralanoVaultSyncURL : transmissionConfiguration.DralanoVaultSyncURL;
            // Synchronous post with a timeout in seconds; 0 or less waits without limit. The
            // configuration must not be null.
            return Call(transmissionConfiguration, url, false, "POST", null, message, timeout, ref errMsg);
        }

        public bool SendData(IDBContext dbContext, Guid claimClearinghouseUid, string message, ref string errMsg)
        {
            using (ObjectContext context = dbContext.GetObjectContext("XmissionNorsavia.SendData"))
            {
                TransmissionConfiguration tc = FindConfiguration(context, claimClearinghouseUid, ref errMsg);
                // Queued post with no timeout; any non-null reply counts as success, even an empty
                // one.
                return tc != null && Call(tc, tc.DralanoVaultURL, true, "POST", null, message, 0, ref errMsg) != null;
            }
        }

        public bool DownloadData(IDBContext dbContext, Guid claimClearinghouseUid, ref string errMsg)
        {
            // This method and DownloadDataNoRetries both end in DownloadDataNoRetriesFast, so all
            // three behave the same.
            return DownloadDataNoRetries(dbContext, claimClearinghouseUid, ref errMsg);
        }

        public bool DownloadDataNoRetries(IDBContext dbContext, Guid claimClearinghouseUid, ref string errMsg)
        {
            return DownloadDataNoRetriesFast(dbContext, claimClearinghouseUid, ref errMsg);
        }

        public bool DownloadDataNoRetriesFast(IDBContext dbContext, Guid claimClearinghouseUid, ref string errMsg)
        {
            using (ObjectContext context = dbContext.GetObjectContext("XmissionNorsavia.DownloadData", true))
            {
                TransmissionConfiguration tc = FindConfiguration(context, claimClearinghouseUid, ref errMsg);
                // A missing configuration or a failed call leaves errMsg set and returns false
                // before anything is parsed.
                string waiting = tc == null ? null : Call(tc, tc.DralanoVaultURL, false, "GET", "inbound", null, 0, ref errMsg);
                if (waiting == null)
                {
                    return false;
                }
                // Each child of the root is one message, and an empty root saves nothing but still
                // returns true. An empty or non-XML reply makes Parse throw XmlException, which is
                // not caught here.
                foreach (XElement message in XDocument.Parse(waiting).Root.Elements())
                {
                    // Rows are created in this context and written together by the SaveChanges
                    // after the loop.
                    TransmissionData td = new TransmissionDataFactory(context).CreateObject();
                    td.TransmissionType = tc.TransmissionType;
                    // Keeps the first child element's XML if there is one, otherwise the text. For
                    // example, <m RequestId="7"><a/><b/></m> stores "<a />" and RequestId "7", and
                    // drops <b/>.
                    td.RawMessage = message.Elements().Any() ? message.Elements().First().ToString() : message.Value;
                    td.RequestId = (string)message.Attribute("RequestId");
                    td.MessageProcessed = false;
                    td.TransmissionReceivedDate = DateTime.Now;
                }
                context.SaveChanges();
                return true;
            }
        }

        public void DownloadReports(IDBContext dbContext, Guid claimClearinghouseUid)
        {
            string errMsg = "";
            // Failure is only logged with errMsg; nothing is thrown or returned to the caller.
            if (!DownloadDataNoRetries(dbContext, claimClearinghouseUid, ref errMsg))
            {
                cyviRix.Framework.Util.Logging.MyLogger.Error("Norsavia report download failed: " + errMsg);
            }
        }

        /// <summary>
        /// The settings' configuration, else the clearinghouse's (a configuration shares the key of what it serves, as an
        /// eRx message type's does), else the one of this transmitter's message type.
        /// </summary>
        private TransmissionConfiguration FindConfiguration(ObjectContext context, Guid claimClearinghouseUid, ref string errMsg)
        {
            var factory = new TransmissionConfigurationFactory(context);
            // ?? binds tighter than ?:, so the fallback to the first configuration of the type
            // applies only when no settings are set and the clearinghouse lookup is skipped or
            // finds nothing.
            TransmissionConfiguration tc = _settings != null
                ? factory.FindObject(_settings.TransmissionConfiguration.TransmissionConfigurationUid)
                : (claimClearinghouseUid == Guid.Empty ? null : factory.FindObject(claimClearinghouseUid))
                  ?? (_transmissionType == null ? null : factory.FindFirst("TransmissionType = {0}", _transmissionType));
            if (tc == null)
            {
                // For example, an empty uid with type "X" reports "TransmissionType = X". A uid
                // names the clearinghouse even when the type fallback also failed.
                errMsg = "Unable to find TransmissionConfiguration for " + (claimClearinghouseUid == Guid.Empty ? "TransmissionType = " + (_transmissionType ?? "the transmitter") : "clearinghouse " + claimClearinghouseUid);
            }
            return tc;
        }

        /// <summary>The engine's answer, or null with errMsg set when the call fails.</summary>
        private string Call(TransmissionConfiguration tc, string url, bool async, string method, string resource, string message, int timeout, ref string errMsg)
        {
            // No request is sent without an address, and errMsg names the configuration's type.
            if (string.IsNullOrEmpty(url))
            {
                errMsg = "No DralanoVault address is configured for TransmissionType = " + tc.TransmissionType;
                return null;
            }
            // Resource is null for posts and "inbound" for downloads; Enviroment follows the same
            // test rule as the URL choice.
            var request = new RequestDto
            {
                Async = async,
                Service = tc.TransmissionType,
                Method = method,
                Resource = resource,
                Body = message,
                NorsaviaClientId = tc.NorsaviaClientID,
                Enviroment = _isTestMode || tc.TestMode ? "TEST" : "PROD"
            };
            try
            {
                var send = new NorsaviaService().SendNorsaviaMessage(request, url, url);
                // Wait only stops waiting; the send is not cancelled and may still complete later.
                if (timeout > 0 && !send.Wait(TimeSpan.FromSeconds(timeout)))
                {
                    errMsg = "DralanoVault did not answer within " + timeout + " seconds";
                    return null;
                }
                // Result blocks until the reply arrives, and faults from the task surface as
                // AggregateException, which is caught below.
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
                // Uses the inner exception's message, which holds the actual failure instead of
                // the wrapper's generic text.
                errMsg = "Transmission to DralanoVault failed: " + (ex.InnerException?.Message ?? ex.Message);
                return null;
            }
        }
    }
}
