using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml.Linq;
using ApplicationServer.Interfaces;
using cyviRix.Framework.Interfaces;
using cyviRix.Prm.BusinessObject;
using Neo.Core;

namespace EDI837Xmitter
{
    /// <summary>
    /// The Norsavia (DralanoVault) transmitter that NorsaviaUtil loads by name (NorsaviaUtil.AQN): it carries messages
    /// to the vault's mailbox of a transmission configuration and brings back what waits there.
    /// A synchronous message is posted to the configuration's DralanoVaultSyncURL (TestDralanoVaultSyncURL in test
    /// mode) and the vault's reply is returned; a queued message is posted to DralanoVaultURL + "outbound"; a download
    /// reads DralanoVaultURL + "inbound" (a &lt;messages&gt; document) and keeps each message as a TransmissionData row.
    /// Each call names the mailbox (NorsaviaClientID), user, password, machine, the connection and the message type
    /// in X-Norsavia-* headers.
    /// </summary>
    public class XmissionNorsavia : IGenericEDITransmission
    {
        private readonly string _transmissionType;
        private NorsaviaTransmissionSettings _settings;
        private bool _isTestMode;

        public XmissionNorsavia()
        {
        }

        public XmissionNorsavia(GenericEDITransmissionInfo.TransmissionType transmissionType)
        {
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
            string url = _isTestMode || transmissionConfiguration.TestMode ? transmissionConfiguration.TestDralanoVaultSyncURL : transmissionConfiguration.DralanoVaultSyncURL;
            return Call(transmissionConfiguration, url, "POST", transmissionConfiguration.NorsaviaOutboundConnectionID, message, timeout, ref errMsg);
        }

        public bool SendData(IDBContext dbContext, Guid claimClearinghouseUid, string message, ref string errMsg)
        {
            using (ObjectContext context = dbContext.GetObjectContext("XmissionNorsavia.SendData"))
            {
                TransmissionConfiguration tc = FindConfiguration(context, ref errMsg);
                return tc != null && Call(tc, Combine(tc.DralanoVaultURL, "outbound"), "POST", tc.NorsaviaOutboundConnectionID, message, 0, ref errMsg) != null;
            }
        }

        public bool DownloadData(IDBContext dbContext, Guid claimClearinghouseUid, ref string errMsg)
        {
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
                TransmissionConfiguration tc = FindConfiguration(context, ref errMsg);
                string waiting = tc == null ? null : Call(tc, Combine(tc.DralanoVaultURL, "inbound"), "GET", tc.NorsaviaInboundConnectionID, null, 0, ref errMsg);
                if (waiting == null)
                {
                    return false;
                }
                foreach (XElement message in XDocument.Parse(waiting).Root.Elements())
                {
                    TransmissionData td = new TransmissionDataFactory(context).CreateObject();
                    td.TransmissionType = tc.TransmissionType;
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
            if (!DownloadDataNoRetries(dbContext, claimClearinghouseUid, ref errMsg))
            {
                cyviRix.Framework.Util.Logging.MyLogger.Error("Norsavia report download failed: " + errMsg);
            }
        }

        /// <summary>The settings' configuration, else the one of this transmitter's message type.</summary>
        private TransmissionConfiguration FindConfiguration(ObjectContext context, ref string errMsg)
        {
            TransmissionConfiguration tc = _settings != null
                ? new TransmissionConfigurationFactory(context).FindObject(_settings.TransmissionConfiguration.TransmissionConfigurationUid)
                : _transmissionType == null ? null : new TransmissionConfigurationFactory(context).FindFirst("TransmissionType = {0}", _transmissionType);
            if (tc == null)
            {
                errMsg = "No transmission configuration for " + (_transmissionType ?? "the transmitter");
            }
            return tc;
        }

        private static string Combine(string baseUrl, string path)
        {
            return (baseUrl ?? "").TrimEnd('/') + "/" + path;
        }

        /// <summary>The vault's answer, or null with errMsg set when the call fails.</summary>
        private string Call(TransmissionConfiguration tc, string url, string method, string connectionId, string message, int timeout, ref string errMsg)
        {
            if (string.IsNullOrEmpty(url))
            {
                errMsg = "No DralanoVault URL for transmission type " + tc.TransmissionType;
                return null;
            }
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                request.Method = method;
                request.Timeout = timeout > 0 ? timeout * 1000 : 100000;
                request.Headers["X-Norsavia-Client"] = tc.NorsaviaClientID ?? "";
                request.Headers["X-Norsavia-User"] = tc.NorsaviaUsername ?? "";
                request.Headers["X-Norsavia-Password"] = tc.NorsaviaPassword ?? "";
                request.Headers["X-Norsavia-Machine"] = tc.NorsaviaMachineID ?? "";
                request.Headers["X-Norsavia-Connection"] = connectionId ?? "";
                request.Headers["X-Norsavia-Type"] = _transmissionType ?? tc.TransmissionType ?? "";
                if (message != null)
                {
                    byte[] body = Encoding.UTF8.GetBytes(message);
                    request.ContentType = "text/xml; charset=utf-8";
                    request.ContentLength = body.Length;
                    using (Stream stream = request.GetRequestStream())
                    {
                        stream.Write(body, 0, body.Length);
                    }
                }
                using (WebResponse response = request.GetResponse())
                using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
                {
                    return reader.ReadToEnd();
                }
            }
            catch (WebException e)
            {
                errMsg = "Transmission to DralanoVault failed: " + e.Message;
                return null;
            }
        }
    }
}
