/*
 * Sends XML request messages to a remote mailbox service through transmission objects built by
 * type resolution, and registers mailboxes on that service. NorsaviaClientUtil hands each
 * synchronous call to SyncTaskManagerClient, naming a NorsaviaUtil static method by string.
 * NorsaviaDirectClientUtil calls those same static methods in-process against the server context's
 * PrmDatabase. NorsaviaUtil looks up the TransmissionConfiguration for a transmission type,
 * registers a mailbox first if that configuration has no client ID, then sends and returns the
 * response text, throwing on any reported error. For audit reports it polls downloaded
 * TransmissionData for the matching RequestId, optionally unpacks a base64 7-Zip payload, and
 * saves each top-level result element as an ExternalDataReporting row under one new GUID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.ServiceModel;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;
using System.Net.Http;
using System.Threading.Tasks;
using cyviRix.Framework.Interfaces;
using cyviRix.Prm.BusinessObject;

namespace cyviRix.FrameworkBO.Util
{
    using ApplicationServer = global::ApplicationServer;
    using Framework = global::Framework;

    /// <summary>
    /// Runs each synchronous send through the sync task manager instead of on the calling thread.
    /// The target method is named by a string, so the compiler does not check it against
    /// NorsaviaUtil. The name and the order of the object array must be kept in step with
    /// CallNorsaviaSync and CallNorsaviaSyncWithTimeout.
    /// </summary>
    public class NorsaviaClientUtil : INorsaviaClientUtil
    {
        /// <summary>
        /// Client-context overloads only unwrap context.Server and forward to the server-context
        /// overload, so both entry points take the same path.
        /// </summary>
        public string SendSyncNorsaviaMessage(cyviRix.Framework.Context.IClientRuntimeContext context, string transmissionType, string outboundMsg)
        {
            return SendSyncNorsaviaMessage(context.Server, transmissionType, outboundMsg);
        }
        public string SendSyncNorsaviaMessage(cyviRix.Framework.Context.PRMServerContext serverContext, string transmissionType, string outboundMsg)
        {
            string resulting_message = "";

            resulting_message = cyviRix.Framework.Service.SyncTaskManagerClient.StartSyncTaskWithMethod<string>(serverContext, typeof(NorsaviaUtil), "CallNorsaviaSync", new object[] { transmissionType, outboundMsg });

            return resulting_message;
        }

        public string SendSyncNorsaviaMessageWithTimeout(cyviRix.Framework.Context.IClientRuntimeContext context, string transmissionType, string outboundMsg, int timeout)
        {
            return SendSyncNorsaviaMessageWithTimeout(context.Server, transmissionType, outboundMsg, timeout);
        }
        public string SendSyncNorsaviaMessageWithTimeout(cyviRix.Framework.Context.PRMServerContext serverContext, string transmissionType, string outboundMsg, int timeout)
        {
            string resulting_message = "";

            // The timeout travels as the third array element, after transmissionType and
            // outboundMsg, matching the parameter order of CallNorsaviaSyncWithTimeout after its
            // database context.
            resulting_message = cyviRix.Framework.Service.SyncTaskManagerClient.StartSyncTaskWithMethod<string>(serverContext, typeof(NorsaviaUtil), "CallNorsaviaSyncWithTimeout", new object[] { transmissionType, outboundMsg, timeout });

            return resulting_message;
        }

        /// <summary>
        /// The skeleton's request/action, request/RequestId and contents elements are the same
        /// paths CallNorsaviaSyncForReporting reads back with XPath and descendant::contents, so
        /// requests built from it can be routed and matched there.
        /// </summary>
        public static System.Xml.Linq.XDocument CreateEmptyRequest()
        {
            var emptyMessage = new System.Xml.Linq.XDocument(
                new System.Xml.Linq.XElement("request",
                    new System.Xml.Linq.XElement("action"),
                    new System.Xml.Linq.XElement("RequestId"),
                    new System.Xml.Linq.XElement("contents")
                    ));
            return emptyMessage;
        }
    }

    /// <summary>
    /// Same interface as NorsaviaClientUtil, but it calls the NorsaviaUtil static methods directly,
    /// blocking the calling thread for the whole send, with serverContext.PrmDatabase as the
    /// database context.
    /// </summary>
    public class NorsaviaDirectClientUtil : INorsaviaClientUtil
    {
        public string SendSyncNorsaviaMessage(cyviRix.Framework.Context.IClientRuntimeContext context, string transmissionType, string outboundMsg)
        {
            return SendSyncNorsaviaMessage(context.Server, transmissionType, outboundMsg);
        }
        public string SendSyncNorsaviaMessage(cyviRix.Framework.Context.PRMServerContext serverContext, string transmissionType, string outboundMsg)
        {
            string resulting_message = "";

            resulting_message = NorsaviaUtil.CallNorsaviaSync(serverContext.PrmDatabase, transmissionType, outboundMsg);

            return resulting_message;
        }

        public string SendSyncNorsaviaMessageWithTimeout(cyviRix.Framework.Context.IClientRuntimeContext context, string transmissionType, string outboundMsg, int timeout)
        {
            return SendSyncNorsaviaMessageWithTimeout(context.Server, transmissionType, outboundMsg, timeout);
        }

        public string SendSyncNorsaviaMessageWithTimeout(cyviRix.Framework.Context.PRMServerContext serverContext, string transmissionType, string outboundMsg, int timeout)
        {
            return NorsaviaUtil.CallNorsaviaSyncWithTimeout(serverContext.PrmDatabase, transmissionType, outboundMsg, timeout);
        }

        /// <summary>
        /// Delegates to NorsaviaClientUtil so both client kinds produce an identical request
        /// skeleton.
        /// </summary>
        public static System.Xml.Linq.XDocument CreateEmptyRequest()
        {
            return NorsaviaClientUtil.CreateEmptyRequest();
        }
    }

    public class NorsaviaUtil : cyviRix.Framework.Interfaces.INorsaviaUtil
    {
        /// <summary>
        /// ParameterName of the ListProductParameter row where CreateMailboxNoOptionals stores the
        /// settings XML for a DataExchange mailbox.
        /// </summary>
        public const string PRODUCT_PARAM_NAME = "DataExchangeMailbox";
        /// <summary>
        /// Written both into TransmissionConfiguration.NorsaviaPassword by SyncCreateMailbox and
        /// into the Password element of the settings XML built by CreateParamXML.
        /// </summary>
        public const string CP_DE_PASS = "<CP_DE_PASSWORD>";
        /// <summary>
        /// Assembly-qualified type name passed to TypeResolver.CreateInstance for every
        /// transmission object here, unless transmission settings carry an override.
        /// </summary>
        public const string AQN = "EDI837Xmitter.XmissionNorsavia, EDI837Xmitter";

        public const string TRANSMISSIONTYPE_DATAEXCHANGE = "DataExchange";
        public const string TRANSMISSIONTYPE_HL7 = "HL7";

        /// <summary>
        /// Static, so one instance is shared by every thread in the process; it serves only as the
        /// lock object that keeps reporting download-and-scan passes from interleaving.
        /// </summary>
        private static List<string> TaskLock = new List<string>();

        /// <summary>
        /// The member name, via ToString, becomes the MailboxType element of a registration message
        /// when no explicit type string is supplied. The members before Unknown take the default
        /// values 0 to 5, and Unknown is pinned at 99.
        /// </summary>
        public enum NorsaviaMailboxType
        {
            DataExchange,
            RelayHealthEligibility,
            PracticeInsightEligibility,
            EmedixEligibility,
            PracticeInsightClaims,
            /// <summary>A mailbox for no one exchange in particular (e-mail and SMS partners).</summary>
            Generic,
            Unknown = 99
        };


        /// <summary>
        /// provides backwards compatibility with api-process
        /// </summary>
        public System.Guid CallNorsaviaSyncForReportingInterface(IDBContext dbContext, string transmissionType, string outgoingMsg)
        {
            // Instance wrapper over the static method, using its default 15-minute polling limit.
            return CallNorsaviaSyncForReporting(dbContext, transmissionType, outgoingMsg);
        }



        /// <summary>
        /// The request is parsed before anything is sent, so malformed XML throws here with nothing
        /// transmitted. Whatever response ends up chosen must itself be XML, since it is loaded
        /// twice below.
        /// </summary>
        public static Guid CallNorsaviaSyncForReporting(IDBContext dbContext, string transmissionType, string outgoingMsg, int timeoutInMinutes = 15)
        {
            XDocument requestDoc = XDocument.Parse(outgoingMsg);

            // True only for the exact action SearchAuditAsync. The null-conditional turns a
            // missing action element into false instead of an exception.
            bool isSearchAudit = requestDoc.XPathSelectElement("/request/action")?.Value == "SearchAuditAsync";
            // Async searches count as compressed too. For example, SearchAuditAsync sets both
            // flags, SearchAuditCompressed sets only this one, and any other action sets neither.
            bool isSearchAuditCompressed = isSearchAudit || requestDoc.XPathSelectElement("/request/action")?.Value == "SearchAuditCompressed";
            // May be null when the request has no RequestId; the match below then looks for an
            // empty RequestId element.
            string requestId = requestDoc.XPathSelectElement("/request/RequestId")?.Value;

            using (Neo.Core.ObjectContext context = dbContext.GetObjectContext("NorsaviaUtil.CallNorsaviaSyncForReporting"))
            {
                // For an async search this first reply only acknowledges the request; the actual
                // results arrive later as downloaded mailbox data, which the loop below waits for.
                string resulting_message = NorsaviaUtil.CallNorsaviaSync(dbContext, transmissionType, outgoingMsg);
                //contents will contain the requestID of the async request, we now need to search the endpoint again
                if (isSearchAudit && resulting_message.Contains("<status>success</status>"))
                {
                    bool retrivedResults = false;
                    // The deadline is fixed once. With the default 15 minutes and a 5-second pause
                    // between passes, that allows roughly 180 polls, fewer if downloads are slow.
                    DateTime timecheck = DateTime.Now.AddMinutes(timeoutInMinutes);
                    // Not null-checked. CallNorsaviaSync above runs the same lookup and throws
                    // when no configuration exists, so execution only gets here after a match was
                    // found.
                    TransmissionConfiguration tc = new TransmissionConfigurationFactory(context).FindFirst("TransmissionType = {0}", transmissionType);
                    var transMisionInstance = (ApplicationServer.Interfaces.IGenericEDITransmission)Framework.Activation.TypeResolver.CreateInstance(AQN, tc.TransmissionType);
                    transMisionInstance.SetTransmissionSettings(new ApplicationServer.Interfaces.NorsaviaTransmissionSettings(tc));
                    // Ends when the matching message is found, when a download reports an error,
                    // or when the deadline passes. In the last two cases resulting_message still
                    // holds the acknowledgement.
                    while (!retrivedResults && DateTime.Now < timecheck)
                    {
                        string errorMessage = "";
                        // Holding the lock across download, scan and save keeps another thread in
                        // this process from claiming or flagging the same TransmissionData rows
                        // mid-pass.
                        lock (TaskLock)
                        {
                            //we are already in sync workflow here, we do not want to reach out to CP twice to bring back results, ee need to quickly create the TransmissionData entities to be able to get audit results >_<
                            //get all unprocessed transmissiondata
                            //transmissionDataType in reporting subystme is TransmissionData
                            transMisionInstance.DownloadDataNoRetriesFast(dbContext, Guid.Empty, ref errorMessage);
                            // A download error stops polling at once. The break leaves the while
                            // loop and releases the lock, and the acknowledgement text is parsed
                            // below instead of audit results.
                            if (!string.IsNullOrEmpty(errorMessage))
                            {
                                retrivedResults = true;
                                break;
                            }
                            //no need for optimized query here, just do it raw
                            TransmissionDataFactory tdf = new TransmissionDataFactory(context);
                            // Scans every unprocessed row of this transmission type, including
                            // rows the download just stored and rows belonging to other requests.
                            Neo.Core.IEntityObjectList<TransmissionData> tdataList = tdf.Find("TransmissionType = {0} AND MessageProcessed = {1}", transmissionType, false);
                            foreach (TransmissionData td in tdataList)
                            {
                                //find the correct one from our search
                                if (td.RawMessage.Contains($"<RequestId>{requestId}</RequestId>"))
                                {
                                    // Flagging the row processed keeps later passes and other
                                    // callers from picking it up again; it is saved below while
                                    // the lock is still held.
                                    td.MessageProcessed = true;
                                    resulting_message = td.RawMessage;
                                    retrivedResults = true;
                                    break;
                                }
                                //during the same download call, remove any transmissions that aren't the request ID, thye don't belong to use
                                //don't loop forever waiting for other ones
                                else if (td.TransmissionReceivedDate < DateTime.Now.AddHours(-1))
                                {
                                    // Non-matching rows older than one hour are closed out as
                                    // errors so later scans stop revisiting them. Newer
                                    // non-matching rows are left alone for the requests they
                                    // belong to.
                                    td.MessageProcessed = true;
                                    td.IsError = true;
                                    td.LastError = "Unprocessed Audit Report";
                                }
                            }

                            // Saved inside the lock so the next thread to take it sees the updated
                            // MessageProcessed flags.
                            if (context.HasChanges)
                            {
                                context.SaveChanges();
                            }
                        }
                        //a sec and try again
                        if (!retrivedResults && DateTime.Now < timecheck)
                        {
                            // Skipped once results are found or time is up, so a finished search
                            // returns without a final five-second delay.
                            System.Threading.Thread.Sleep(5000);
                        }
                    }
                }

                //take the result and extract the data
                XmlDocument doc = new XmlDocument();
                // The text loaded here is the matched raw message, the acknowledgement, or the
                // direct response for a non-async request.
                doc.LoadXml(resulting_message);

                // Relative to the document node, this finds the first contents element at any
                // depth. If there is none, or it is empty, the whole response is kept and its
                // root's children are stored.
                XmlNode contentsNode = doc.SelectSingleNode("descendant::contents");
                //we set element to contents and return the raw data instead of an xml string

                if (contentsNode is XmlElement 
                    && !string.IsNullOrEmpty(contentsNode.InnerText))
                {
                    // The inner text replaces the whole message and is parsed again below as the
                    // report, so the contents must carry XML as text.
                    if (!isSearchAuditCompressed)
                    {
                        resulting_message = contentsNode.InnerText;
                    }
                    else
                    {
                        // Base64 decoding and 7-Zip extraction run in that order. Only the first
                        // archive entry, index 0, is extracted and read as UTF-8.
                        var compressedStr = Convert.FromBase64String(contentsNode.InnerText);
                        var audits = string.Empty;

                        SevenZip.SevenZipExtractor _27zExtract = new SevenZip.SevenZipExtractor(new System.IO.MemoryStream(compressedStr));
                        using (var stream = new System.IO.MemoryStream())
                        {
                            _27zExtract.ExtractFile(0, stream);
                            audits = Encoding.UTF8.GetString(stream.ToArray());
                        }

                        resulting_message = audits;
                    }
                }

                //generate the new reporting uid
                Guid reportingUID = Guid.NewGuid();

                //load the doc again
                int iSequence = 0;
                // Each element child of the root becomes one stored row. Text, comment and
                // whitespace nodes are skipped without advancing the sequence, so a root holding
                // a, text, b yields a at 0 and b at 1.
                XmlDocument rdoc = new XmlDocument();
                rdoc.LoadXml(resulting_message);

                //loop through each created node
                foreach (XmlNode chnode in rdoc.DocumentElement.ChildNodes)
                {
                    //child created nodes
                    if (chnode.NodeType == XmlNodeType.Element)
                    {
                        //save the result to external data reporting

                        ExternalDataReporting edr = new ExternalDataReportingFactory(context).CreateObject();

                        // Every row of this report shares reportingUID. Callers read the report
                        // back by this GUID, ordered by InsertSequence.
                        edr.ReportInstanceUid = reportingUID;
                        edr.XmlData = chnode.OuterXml;
                        edr.InsertSequence = iSequence;
                        iSequence++;
                    }
                }

                //save to db
                context.SaveChanges();

                // The GUID is returned even when the root had no element children and so no rows
                // were saved.
                return reportingUID;
            }
        }

        /// <summary>
        /// blocks caller thread while task completes and returns
        /// </summary>
        public static string CallNorsaviaSync(IDBContext dbContext, string transmissionType, string outgoingMsg)
        {
            // Same path as the timeout variant, passing 0 as the timeout to
            // SyncSendDataWithTimeout.
            return CallNorsaviaSyncWithTimeout(dbContext, transmissionType, outgoingMsg, 0);
        }
        public static string CallNorsaviaSyncWithTimeout(IDBContext dbContext, string transmissionType, string outgoingMsg, int timeout)
        {

            using (Neo.Core.ObjectContext context = dbContext.GetObjectContext("NorsaviaUtil.CallNorsaviaSync"))
            {

                // Uses the first configuration whose TransmissionType matches, and throws when
                // there is none.
                TransmissionConfiguration tc = new TransmissionConfigurationFactory(context).FindFirst("TransmissionType = {0}", transmissionType);
                if (tc == null)
                {
                    throw new Exception("Unable to find TransmissionConfiguration for TransmissionType = " + transmissionType);
                }
                // First-use registration. An empty client ID triggers SyncCreateMailbox, which
                // registers over this same configuration and stores the new client ID, so later
                // calls skip this branch.
                if (string.IsNullOrEmpty(tc.NorsaviaClientID))
                {
                    SyncCreateMailbox(dbContext, context, tc);
                    context.SaveChanges();
                }
                string resulting_message = "";

                resulting_message = SendSyncMessageWithTimeout(dbContext, tc, outgoingMsg, timeout);

                return resulting_message;
            }
        }

        /// <summary>
        /// Returns the StringValue of the first RegistrationCustomerNumber product parameter, or an
        /// empty string when no such row exists.
        /// </summary>
        private static string GetCustomerNumber(Neo.Core.ObjectContext oc)
        {
            string cpCustomerNumberStr = "";

            ListProductParameter cpCustomerNumber = new ListProductParameterFactory(oc).FindFirst("ParameterName = 'RegistrationCustomerNumber'");
            if (cpCustomerNumber != null)
            {
                cpCustomerNumberStr = cpCustomerNumber.StringValue;
            }

            return cpCustomerNumberStr;
        }

        /// <summary>
        /// The transmission object is always created with the HL7 type; the per-call settings come
        /// from tc, passed to SyncSendDataWithTimeout. Callers therefore get either the response
        /// text or an exception.
        /// </summary>
        private static string SendSyncMessageWithTimeout(IDBContext dbContext, TransmissionConfiguration tc, string message, int timeout)
        {
            ApplicationServer.Interfaces.IGenericEDITransmission transmission = null;
            string aqn = AQN;

            transmission = (ApplicationServer.Interfaces.IGenericEDITransmission)Framework.Activation.TypeResolver.CreateInstance(aqn, ApplicationServer.Interfaces.GenericEDITransmissionInfo.TransmissionType.HL7);
            string errorMsg = "";
            string resultingMsg = transmission.SyncSendDataWithTimeout(dbContext, tc, message, ref errorMsg, timeout);

            // A non-empty error string wins even if a response was also returned.
            if (!string.IsNullOrEmpty(errorMsg))
            {
                throw new System.Exception(errorMsg);
            }

            return resultingMsg;
        }

        private static string SendSyncMessage(IDBContext dbContext, TransmissionConfiguration tc, string message)
        {
            return SendSyncMessageWithTimeout(dbContext, tc, message, 0);
        }

        /// <summary>
        /// The first PracticeSettings row with a non-null UID supplies the site name and mailbox
        /// name. If no row exists, pdMe is null and reading its UID throws a
        /// NullReferenceException.
        /// </summary>
        public static void SyncCreateMailbox(IDBContext dbContext, Neo.Core.ObjectContext oc, TransmissionConfiguration tc)
        {
            string sitepractice = "";
            string sitename = "";
            string shortname = "";
            string username;
            string mailboxname;

            PracticeSettings pdMe = new PracticeSettingsFactory(oc).FindFirst("PracticeSettingsUid != {0}", null);

            sitepractice = pdMe.PracticeSettingsUid.ToString();
            sitename = pdMe.Name;
            shortname = GenerateShortName(sitename);
            // GenerateUserName appends a fresh GUID, so every registration produces a different
            // user name.
            username = GenerateUserName(shortname);

            // An existing client ID is kept. When reached from CallNorsaviaSyncWithTimeout the ID
            // is always empty, so a name is generated from the short name and practice UID.
            if (string.IsNullOrEmpty(tc.NorsaviaClientID))
            {
                mailboxname = GenerateMailboxName(shortname, pdMe.PracticeSettingsUid.ToString());
            }
            else
            {
                mailboxname = tc.NorsaviaClientID;
            }

            string machineId = "";
            // Without a stored machine ID the transmission type is used, for example HL7 when the
            // configuration's type is HL7.
            if (string.IsNullOrEmpty(tc.NorsaviaMachineID))
            {
                machineId = tc.TransmissionType;
            }
            else
            {
                machineId = tc.NorsaviaMachineID;
            }

            // The machine ID is passed in the type-string slot, so the MailboxType element carries
            // the machine ID whenever it is non-empty, and Unknown only when it is empty.
            string httpResponse = CreateRegistrationMessage(sitename, username, mailboxname, NorsaviaUtil.NorsaviaMailboxType.Unknown, machineId);
            // A failed send throws before any field below is assigned, so the configuration is
            // left unchanged when registration fails.
            SendSyncMessage(dbContext, tc, httpResponse);

            // The fields are written only after a successful registration and are saved through
            // the configuration's own context.
            tc.NorsaviaClientID = mailboxname;
            tc.NorsaviaUsername = username;
            tc.NorsaviaPassword = NorsaviaUtil.CP_DE_PASS;
            tc.NorsaviaMachineID = machineId;
            // Inbound and outbound connection IDs are fixed values, not derived from the
            // registration reply.
            tc.NorsaviaInboundConnectionID = "IB";
            tc.NorsaviaOutboundConnectionID = "OB";
            tc.Context.SaveChanges();
        }

        /// <summary>
        /// Called from the DataExchangeJob in Document Generation
        /// </summary>
        public static string CreateMailbox(IDBContext dbContext, NorsaviaMailboxType mailboxType, string mailboxTypeString = "", bool isTestMode = false, string norsaviaMailboxCreationURL = "")
        {
            // Uses the default name derivation by passing no override attributes.
            return CreateMailboxNoOptionals(dbContext, mailboxType, mailboxTypeString, isTestMode, norsaviaMailboxCreationURL, null);
        }
        public static string CreateMailboxNoOptionals(IDBContext dbContext, 
            NorsaviaMailboxType mailboxType, 
            string mailboxTypeString, 
            bool isTestMode,
            string norsaviaMailboxCreationURL,
            OverrideMailboxAttributes overrideMailboxAttributes)
        {
            using (Neo.Core.ObjectContext context = dbContext.GetObjectContext("DataExchangeJob.CreateDefaultMailbox"))
            {
                //errors are handled by the DataExchangeJob
                //get all the info that we need to create a mailbox and user for this mailbox

                //check for practice name on practice settings
                string sitepractice = "";
                string sitename = "";
                string shortname = "";
                string username;
                string mailboxname ;


                // Names are derived as in SyncCreateMailbox, except that the mailbox name is
                // always regenerated from the short name and practice UID.
                PracticeSettings pdMe = new PracticeSettingsFactory(context).FindFirst("PracticeSettingsUid != {0}", null);

                sitepractice = pdMe.PracticeSettingsUid.ToString();
                sitename = pdMe.Name;
                shortname = GenerateShortName(sitename);
                username = GenerateUserName(shortname);
                mailboxname = GenerateMailboxName(shortname, pdMe.PracticeSettingsUid.ToString());


                // An override replaces all three values together, including with null for any
                // property left unset.
                if (overrideMailboxAttributes != null)
                {
                    sitename = overrideMailboxAttributes.SiteName;
                    username = overrideMailboxAttributes.UserName;
                    mailboxname = overrideMailboxAttributes.MailboxName;
                }


                //otherwise create the message
                string message = CreateRegistrationMessage(sitename, username, mailboxname, mailboxType, mailboxTypeString);

                //Sometimes, connectivity issues can cause a mailbox to have been created, but no username/password record to be generated
                //this impacts more than just DataExchange, so makign this a repeatable operation until registration is successful
                int maxRegistrationAttempts = GeneralUtil.GetConstantValue<int>(dbContext, "NorsaviaUtil.MAX_CREATE_MAILBOX_ATTEMPTS", 100);
                bool registrationResponse = false;
                // Failures surface as exceptions, since SendRegistrationRequestMessage returns
                // true or throws. With a limit of 3, the first two failures are logged and retried
                // and the third is rethrown, and the first success ends the loop.
                for (int registrationAttempts = 0; registrationAttempts < maxRegistrationAttempts && !registrationResponse; ++registrationAttempts)
                {
                    try
                    {
                        //otherwise send it and it has to be successful to go any further
                        registrationResponse = SendRegistrationRequestMessage(dbContext, message, isTestMode);
                    }
                    catch (Exception e)
                    {
                        //If we are NOT on the last loop, log the errors to file, but DO NOT rethrow so we can loop again. 
                        //If we are on the last loop, allow the errors to shoot back up to the DataExchangeJob to handle
                        if (registrationAttempts + 1 >= maxRegistrationAttempts)
                        {
                            // A bare throw keeps the original stack trace for the DataExchangeJob
                            // handler.
                            throw;
                        }

                        cyviRix.Framework.Util.Logging.MyLogger.Error("Failed to create Norsavia mailbox", e);
                    }
                }

                // Can be false only when the loop never ran, meaning the configured attempt limit
                // is 0 or less. In that case an empty string is returned.
                if (registrationResponse)
                {
                    string successParam = CreateParamXML(sitename, username, mailboxname, isTestMode, norsaviaMailboxCreationURL);

                    //if the mailbox is a DataExchange Mailbox, store and return
                    if (mailboxType == NorsaviaMailboxType.DataExchange)
                    {
                        //Send back the norsavia server and name, and save it
                        ListProductParameter lpp = new ListProductParameterFactory(context).CreateObject();
                        // A new parameter row is inserted on each successful DataExchange
                        // registration; existing rows with this name are not updated here.
                        lpp.ParameterName = PRODUCT_PARAM_NAME;
                        lpp.StringValue = successParam;

                        context.SaveChanges();
                    }

                    // The settings XML is returned for every mailbox type but stored only for
                    // DataExchange.
                    return successParam;

                }
                return "";
            }
        }

        /// <summary>
        /// Builds a RegisterDataExchange root with UserName, ClientName, ClientDescription and
        /// MailboxType in that order. InnerText escapes XML special characters in the supplied
        /// values.
        /// </summary>
        private static string CreateRegistrationMessage(string sitename, string username, string mailboxname, NorsaviaMailboxType mailboxtype, string mailboxTypeString)
        {
            XmlDocument xmldoc = new XmlDocument();
            XmlDocument xmlBuilderDoc = new XmlDocument();

            XmlElement xmletRegister = xmlBuilderDoc.CreateElement("RegisterDataExchange");
            xmlBuilderDoc.AppendChild(xmletRegister);

            XmlElement xmletUsername = xmlBuilderDoc.CreateElement("UserName");
            xmletUsername.InnerText = username;

            XmlElement xmletMailboxName = xmlBuilderDoc.CreateElement("ClientName");
            xmletMailboxName.InnerText = mailboxname;

            XmlElement xmletSiteName = xmlBuilderDoc.CreateElement("ClientDescription");
            xmletSiteName.InnerText = sitename;

            XmlElement xmletMailboxType = xmlBuilderDoc.CreateElement("MailboxType");
            // An explicit type string takes precedence. For example, an empty string with
            // DataExchange yields MailboxType DataExchange.
            if (!string.IsNullOrEmpty(mailboxTypeString))
            {
                xmletMailboxType.InnerText = mailboxTypeString;
            }
            else
            {
                xmletMailboxType.InnerText = mailboxtype.ToString();
            }

            xmletRegister.AppendChild(xmletUsername);
            xmletRegister.AppendChild(xmletMailboxName);
            xmletRegister.AppendChild(xmletSiteName);
            xmletRegister.AppendChild(xmletMailboxType);

            return xmlBuilderDoc.OuterXml;
        }

        /// <summary>
        /// When passed to CreateMailboxNoOptionals, replaces the derived site, mailbox and user
        /// names.
        /// </summary>
        public class OverrideMailboxAttributes
        {
            public string SiteName { get; set; }
            public string MailboxName { get; set; }
            public string UserName { get; set; }
        }
        /// <summary>
        /// Keeps only characters that char.IsLetterOrDigit accepts, non-ASCII letters included. For
        /// example, St. Mary's Clinic becomes StMarysClinic. A null site name throws.
        /// </summary>
        public static string GenerateShortName(string sitename)
        {
            StringBuilder shortName = new StringBuilder();
            char[] nameChars = sitename.ToCharArray();
            foreach (char curChar in nameChars)
            {
                if (char.IsLetterOrDigit(curChar))
                {
                    shortName.Append(curChar);
                }
            }
            return shortName.ToString();
        }

        /// <summary>
        /// The first 13 characters, an underscore and a 36-character GUID give at most 50
        /// characters. For example, StMarysClinicWest becomes StMarysClinic_ followed by the GUID.
        /// Passing seedGuid makes the result repeatable.
        /// </summary>
        public static string GenerateUserName(string sitename, Guid? seedGuid = null)
        {
            string sid = (seedGuid ?? Guid.NewGuid()).ToString(); 
            string username;
            username = sitename.Substring(0, Math.Min(13, sitename.Length)) + "_" + sid;
            return username;
        }

        /// <summary>
        /// Deterministic for a given practice. For example, a short name of ABC yields ABC_
        /// followed by the practice UID, and names longer than 13 characters are truncated first.
        /// </summary>
        public static string GenerateMailboxName(string shortname, string practiceUid)
        {
            string mailboxname;
            mailboxname = shortname.Substring(0, Math.Min(13, shortname.Length)) + "_" + practiceUid;
            return mailboxname;
        }

        public static ApplicationServer.Interfaces.NorsaviaNewMailboxInformation ParseNewMailboxSettings(string settings)
        {
            var newMailboxSettings = new ApplicationServer.Interfaces.NorsaviaNewMailboxInformation(settings);

            return newMailboxSettings;
        }

        /// <summary>
        /// Sent with the HL7 type, an empty clearinghouse GUID and no settings, so the default AQN
        /// is used. Returns true or throws.
        /// </summary>
        public static bool SendRegistrationRequestMessage(IDBContext dbContext, string message, bool isTestMode)
        {
            bool success;

            success = SendNorsaviaMessage(dbContext, message, ApplicationServer.Interfaces.GenericEDITransmissionInfo.TransmissionType.HL7, System.Guid.Empty, null, "", isTestMode);

            return success;
        }

        /// <summary>
        /// This method was created specifically for SynchronousTaskFramework
        /// </summary>
        public static bool SendNorsaviaMessageFromSyncTask(IDBContext dbContext, string message, string messageType, System.Guid transmissionConfigurationUid)
        {
            // messageType is used both in the object-context name and as the type string for
            // creating the transmission.
            using (Neo.Core.ObjectContext oc = dbContext.GetObjectContext("SendNorsaviaMessageFromSyncTask." + messageType))
            {
                var tc = new TransmissionConfigurationFactory(oc).FindObject(transmissionConfigurationUid);

                // This is the only way the method returns false. Any send failure surfaces as an
                // exception.
                if (tc == null)
                {
                    return false;
                }

                var transSettings = new ApplicationServer.Interfaces.NorsaviaTransmissionSettings(tc);

                return SendNorsaviaMessage(dbContext, message, messageType, transSettings);
            }
        }

        /// <summary>
        /// The overloads below all funnel into the seven-parameter SendNorsaviaMessage, filling
        /// unused arguments with Guid.Empty, null, an empty string or false.
        /// </summary>
        public static bool SendNorsaviaMessage(IDBContext dbContext, string message, ApplicationServer.Interfaces.GenericEDITransmissionInfo.TransmissionType messageType, System.Guid claimClearinghouseUid)
        {
            bool success;

            success = SendNorsaviaMessage(dbContext, message, messageType, claimClearinghouseUid, null, "", false);

            return success;
        }

        public static bool SendNorsaviaMessage(IDBContext dbContext, string message, string messageTypeString, ApplicationServer.Interfaces.NorsaviaTransmissionSettings transSettings)
        {
            // The _837 type applies only when messageTypeString is empty; a non-empty string takes
            // precedence.
            bool success = SendNorsaviaMessage(dbContext, message, ApplicationServer.Interfaces.GenericEDITransmissionInfo.TransmissionType._837, System.Guid.Empty, transSettings, messageTypeString, false);

            return success;
        }

        public static bool SendNorsaviaMessage(IDBContext dbContext, string message, ApplicationServer.Interfaces.GenericEDITransmissionInfo.TransmissionType messageType, ApplicationServer.Interfaces.NorsaviaTransmissionSettings transSettings)
        {
            bool success;

            success = SendNorsaviaMessage(dbContext, message, messageType, System.Guid.Empty, transSettings, "", false);

            return success;
        }

        public static bool SendNorsaviaMessage(IDBContext dbContext, string message, ApplicationServer.Interfaces.GenericEDITransmissionInfo.TransmissionType messageType, System.Guid claimClearinghouseUid, ApplicationServer.Interfaces.NorsaviaTransmissionSettings transSettings, string messageTypeString, bool isTestMode)
        {
            string errMsg = "";
            ApplicationServer.Interfaces.IGenericEDITransmission transmission = null;
            string aqn = AQN;

            // The settings' own AQN replaces the default only when they report an overridden
            // inbound connection.
            if (transSettings != null && transSettings.HasOverrideInboundConnection)
            {
                aqn = transSettings.TransmissionAQN;
            }

            // A non-empty type string takes precedence over the enum when resolving the
            // transmission type.
            if (!string.IsNullOrEmpty(messageTypeString))
            {
                transmission = (ApplicationServer.Interfaces.IGenericEDITransmission)Framework.Activation.TypeResolver.CreateInstance(aqn, messageTypeString);
            }
            else
            {
                transmission = (ApplicationServer.Interfaces.IGenericEDITransmission)Framework.Activation.TypeResolver.CreateInstance(aqn, messageType);
            }

            if (transmission == null)
            {
                throw new System.Exception("Unable to create DataExchange transmission object with AssemblyQualifiedName = EDI837Xmitter.XmissionNorsavia, EDI837Xmitter"); //shouldn't happen
            }

            if (transSettings != null)
            {
                transmission.SetTransmissionSettings(transSettings);
            }

            // Test mode is applied only when requested; otherwise SetTestMode is not called.
            if (isTestMode)
            {
                transmission.SetTestMode(isTestMode);
            }


            // SendData reports failure through its return value and the error text by reference. A
            // false result always becomes an exception, so this method never returns false.
            bool success = transmission.SendData(dbContext, claimClearinghouseUid, message, ref errMsg);

            if (!success)
            {
                if (string.IsNullOrEmpty(errMsg))
                {
                    errMsg = "Transmission to DralanoVault failed";
                }
                throw new System.Exception(errMsg);
            }

            return success;
        }

        /// <summary>
        /// Uses DownloadData, unlike the settings-aware overload, which calls
        /// DownloadDataNoRetries. Failure handling is the same: a false result becomes an
        /// exception.
        /// </summary>
        public static void DownloadMessages(IDBContext dbContext, string transmissionType, System.Guid claimsClearinghouseUid)
        {
            string errMsg = "";
            ApplicationServer.Interfaces.IGenericEDITransmission transmission = null;
            transmission = (ApplicationServer.Interfaces.IGenericEDITransmission)Framework.Activation.TypeResolver.CreateInstance(AQN, transmissionType);

            if (transmission == null)
            {
                throw new System.Exception("Unable to create DralanoVault transmission object with AssemblyQualifiedName = EDI837Xmitter.XmissionNorsavia, EDI837Xmitter"); //shouldn't happen
            }

            bool success = transmission.DownloadData(dbContext, claimsClearinghouseUid, ref errMsg);

            if (!success)
            {
                if (string.IsNullOrEmpty(errMsg))
                {
                    errMsg = "Transmission to DralanoVault failed";
                }
                throw new System.Exception(errMsg);
            }
        }

        public static void DownloadMessages(IDBContext dbContext, ApplicationServer.Interfaces.GenericEDITransmissionInfo.TransmissionType messageType, ApplicationServer.Interfaces.NorsaviaTransmissionSettings transSettings, string hl7PartnerUid)
        {
            string errMsg = "";
            ApplicationServer.Interfaces.IGenericEDITransmission transmission = null;

            // The partner UID must be a GUID string. The Guid constructor throws FormatException
            // on bad text and ArgumentNullException on null.
            System.Guid hl7PartnerGuid = new System.Guid(hl7PartnerUid);

            transmission = (ApplicationServer.Interfaces.IGenericEDITransmission)Framework.Activation.TypeResolver.CreateInstance(AQN, ApplicationServer.Interfaces.GenericEDITransmissionInfo.TransmissionType.HL7, hl7PartnerGuid);

            if (transmission == null)
            {
                throw new System.Exception("Unable to create DralanoVault transmission object with AssemblyQualifiedName = EDI837Xmitter.XmissionNorsavia, EDI837Xmitter"); //shouldn't happen
            }

            if (transSettings != null)
            {
                transmission.SetTransmissionSettings(transSettings);
            }

            // The partner GUID goes to the transmission constructor, while the download itself
            // receives Guid.Empty as the clearinghouse identifier.
            bool success = transmission.DownloadDataNoRetries(dbContext, System.Guid.Empty, ref errMsg);

            if (!success)
            {
                if (string.IsNullOrEmpty(errMsg))
                {
                    errMsg = "Transmission to DralanoVault failed";
                }
                throw new System.Exception(errMsg);
            }
        }

        public static string CreateMailboxTestMessage(IDBContext dbContext, System.Guid claimClearinghouseUid)
        {
            string testMessage = "";

            //build the test message
            testMessage = "<MailboxPing>\nThis is a test\n</MailboxPing>";

            return testMessage;
        }

        /// <summary>
        /// Builds a DataExchangeSettings root whose children are appended as Mailbox, UserName,
        /// Password, SiteDescription and then the URL, which may be empty.
        /// </summary>
        private static string CreateParamXML(string sitename, string username, string mailboxname, bool isTestMode, string norsaviaMailboxCreationURL)
        {
            XmlDocument xmldoc = new XmlDocument();
            XmlDocument xmlBuilderDoc = new XmlDocument();

            XmlElement xmletRegister = xmlBuilderDoc.CreateElement("DataExchangeSettings");
            xmlBuilderDoc.AppendChild(xmletRegister);

            XmlElement xmletMailboxName = xmlBuilderDoc.CreateElement("Mailbox");
            xmletMailboxName.InnerText = mailboxname;

            XmlElement xmletUsername = xmlBuilderDoc.CreateElement("UserName");
            xmletUsername.InnerText = username;

            XmlElement xmletSite = xmlBuilderDoc.CreateElement("SiteDescription");
            xmletSite.InnerText = sitename;

            XmlElement xmletPassword = xmlBuilderDoc.CreateElement("Password");
            xmletPassword.InnerText = CP_DE_PASS;

            XmlElement xmletUrl = xmlBuilderDoc.CreateElement("DralanoVaultURL");
            xmletUrl.InnerText = norsaviaMailboxCreationURL;

            xmletRegister.AppendChild(xmletMailboxName);
            xmletRegister.AppendChild(xmletUsername);
            xmletRegister.AppendChild(xmletPassword);
            xmletRegister.AppendChild(xmletSite);
            xmletRegister.AppendChild(xmletUrl);

            return xmlBuilderDoc.OuterXml;
        }

        /// <summary>
        /// Sends a norsavia message, with the expectation that you have already been pre-matched up with a norsavia server to send a message to
        /// </summary>
        /// <returns></returns>
        public async Task<HttpResponseMessage> SendNorsaviaMessage(AppService.Core.Models.NotificationService.RequestDto request, Neo.Core.ObjectContext oc, string httpClientCacheKey)
        {
            // A new NorsaviaService is created on each call, and the request, object context and
            // cache key are passed through unchanged.
            var norsaviaService = new global::FrameworkBO.Util.Norsavia.NorsaviaService();
            var result = await norsaviaService.SendNorsaviaMessage(request, oc, httpClientCacheKey);

            return result;
        }
    }
}
