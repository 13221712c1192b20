/*
 * Helpers for the electronic prescription service, built as extension and static methods over
 * ObjectContext, IDBContext, strings and entity objects. The database checks each open their own
 * named remote context and look up integration partner and clearinghouse rows, treating a DB-null
 * Inactive flag as not enabled. Response helpers take raw payloads, base64-decode or extract
 * archives, and parse the XML. ImportXml walks an XmlNode tree and merges it into entity objects
 * by primary key. The status, mapping and typed-data helpers return Guid.Empty, "Unknown" or false
 * on a missing or unrecognised value, or throw for an unexpected message subtype.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using System.Xml.XPath;

using Neo.Core;
using Neo.Framework;

using cyviRix.Prm.BusinessObject;

using cyviRix.Framework.Xml;
using cyviRix.Framework.Interfaces;
using Neo.Core.Util;
using System.Xml;
using Neo.Core.Qualifiers;
using System.Security.Cryptography;
using cyviRix.Framework.Exceptions;


using log4net;
using cyviRix.Framework.Util;


using Leadtools;


namespace cyviRix.FrameworkBO.Services.NCPDP
{
    public static class eRxNCPDPUtil
    {
        public static cyviRix.Prm.BusinessObject.ListIntegrationPartner GeteRxServiceIntegrationPartner(this ObjectContext objectContext)
        {
            return objectContext.FetchObjectGraph<ListIntegrationPartner>("LoadIntegrationPartner", new object[] { "@IntegrationPartnerUid", cyviRix.Prm.BusinessObject.SystemGuid.PharmacyClearinghouseSureScriptsUid });
        }

        /// <summary>
        /// Builds one IN condition over every uid in the list and returns all matching partners in
        /// this context. The list must not be null, because ToArray is called on it.
        /// </summary>
        public static IEntityObjectList<ListIntegrationPartner> GetIntegrationPartner(this ObjectContext objectContext, List<Guid> IntegrationPartners)
        {
            var qualifer = new DynamicQualifier();
            qualifer.AppendInCondition("IntegrationPartnerUid", IntegrationPartners.ToArray());

            var fs = new FetchSpecification(new ListIntegrationPartnerFactory(objectContext).EntityMap);
            fs.Qualifier = qualifer.Qualifer;

            return objectContext.GetObjects<ListIntegrationPartner>(fs);
        }

        /// <summary>
        /// Returns the first clearinghouse whose Inactive column is false, with FetchLimit 1. No
        /// sort order is set, so when several are active this code does not decide which one is
        /// returned. The fetch runs inside an ObjectContextUnloadType scope for
        /// ListPharmacyClearinghouse, which is disposed once FindFirst returns.
        /// </summary>
        public static ListPharmacyClearinghouse GetPharmacyClearinghouse(this ObjectContext objectContext)
        {
            using (new ObjectContextUnloadType(objectContext, typeof(ListPharmacyClearinghouse)))
            {
                var qualifer = new DynamicQualifier();
                qualifer.AppendCondition("Inactive", DynamicQualifier.ComparisonType.EqualTo, false);

                var objCtx = new ListPharmacyClearinghouseFactory(objectContext);
                var fetchSpecs = new FetchSpecification(objCtx.EntityMap);
                fetchSpecs.FetchLimit = 1;
                fetchSpecs.Qualifier = qualifer.Qualifer;

                return objCtx.FindFirst(fetchSpecs);
            }
        }

        /// <summary>
        /// Same shape as the parameterless overload, but matches on the given
        /// PharmacyClearinghouseUid instead of Inactive, so an inactive row is still returned.
        /// IsIntegrationPartnersEnabled relies on that and checks Inactive itself.
        /// </summary>
        public static ListPharmacyClearinghouse GetPharmacyClearinghouse(this ObjectContext objectContext, Guid pharmacyClearinghouseUid)
        {
            using (new ObjectContextUnloadType(objectContext, typeof(ListPharmacyClearinghouse)))
            {
                var qualifer = new DynamicQualifier();
                qualifer.AppendCondition("PharmacyClearinghouseUid", DynamicQualifier.ComparisonType.EqualTo, pharmacyClearinghouseUid);

                var objCtx = new ListPharmacyClearinghouseFactory(objectContext);
                var fetchSpecs = new FetchSpecification(objCtx.EntityMap);
                fetchSpecs.FetchLimit = 1;
                fetchSpecs.Qualifier = qualifer.Qualifer;

                return objCtx.FindFirst(fetchSpecs);
            }
        }

        /// <summary>
        /// Looks up the fixed clearinghouse in three steps and stops at the first hit: the object
        /// already held locally, then the factory's FindObject, then FindObject again inside an
        /// ObjectContextUnloadType scope. If all three miss, it returns an empty string rather than
        /// null.
        /// </summary>
        public static string ClinicName(this ObjectContext objectContext)
        {
            var pharmacyClearinghouse = objectContext.GetLocalObject<ListPharmacyClearinghouse>(cyviRix.Prm.BusinessObject.SystemGuid.PharmacyClearinghouseSureScriptsUid);
            if (pharmacyClearinghouse != null)
            {
                return pharmacyClearinghouse.ClinicName;
            }

            pharmacyClearinghouse = new ListPharmacyClearinghouseFactory(objectContext).FindObject(cyviRix.Prm.BusinessObject.SystemGuid.PharmacyClearinghouseSureScriptsUid);
            if (pharmacyClearinghouse != null)
            {
                return pharmacyClearinghouse.ClinicName;
            }

            using (new ObjectContextUnloadType(objectContext, typeof(ListPharmacyClearinghouse)))
            {
                pharmacyClearinghouse = new ListPharmacyClearinghouseFactory(objectContext).FindObject(cyviRix.Prm.BusinessObject.SystemGuid.PharmacyClearinghouseSureScriptsUid);
                if (pharmacyClearinghouse != null)
                {
                    return pharmacyClearinghouse.ClinicName;
                }
            }

            return string.Empty;
        }

        #region log
        /// <summary>
        /// Asks Logging for the "eRxService" logger on every access rather than caching it in a
        /// field. Other helpers in this class log through it.
        /// </summary>
        public static ILog Logger
        {
            get
            {
                return Logging.GetLogger("eRxService");
            }
        }
        #endregion

        #region UniqueID
        /// <summary>
        /// Fills 64 bytes from the crypto provider and builds an Int32 from only the first four.
        /// GetNonZeroBytes means no byte is 0, so int.MinValue (bytes 00 00 00 80) cannot occur and
        /// Math.Abs cannot overflow. The result is therefore always a positive, non-zero int.
        /// </summary>
        public static int GenerateUniqueID(this string messageID)
        {
            RNGCryptoServiceProvider rngProvider = new RNGCryptoServiceProvider(messageID);

            byte[] byteArray = new byte[64];
            rngProvider.GetNonZeroBytes(byteArray);

            return Math.Abs(BitConverter.ToInt32(byteArray, 0));
        }
        #endregion

        #region base64
        /// <summary>
        /// Decodes base64 text as UTF-8. If decoding fails for any reason, the input is returned
        /// unchanged. For example, raw XML such as "&lt;a/&gt;" contains '&lt;', which is outside
        /// the base64 alphabet, so it comes back as is; DataFromRawMessage relies on this fallback.
        /// </summary>
        public static string FromBase64(this string messageXML)
        {
            String messageData = string.Empty;

            try
            {
                byte[] data = Convert.FromBase64CharArray(messageXML.ToCharArray(), 0, messageXML.Length);
                messageData = Encoding.UTF8.GetString(data);
            }
            catch
            {
                messageData = messageXML;
            }

            return messageData;
        }

        /// <summary>
        /// Encodes the string as UTF-8 and then as base64, the inverse of FromBase64. A null input
        /// throws from Encoding.GetBytes.
        /// </summary>
        public static string ToBase64(this string messageXML)
        {
            var data = new Byte[messageXML.Length];
            data = Encoding.UTF8.GetBytes(messageXML);

            return Convert.ToBase64String(data, 0, data.Length);            
        }
        #endregion

        #region Attribute

        /// <summary>
        /// Works depth-first and edits the node in place. Empty or null attributes are first
        /// collected into a separate list and then removed, because removing them while enumerating
        /// node.Attributes would change the collection during the foreach. Nodes whose Attributes
        /// is null, such as text nodes, are skipped and only their children are visited.
        /// </summary>
        public static void RemoveBlankAttributes(XmlNode node)
        {
            var attributes = new List<XmlAttribute>();

            if (node.Attributes != null)
            foreach (XmlAttribute att in node.Attributes)
            {
                if (String.IsNullOrEmpty(att.Value))
                {
                    attributes.Add(att);
                }
            }

            foreach (XmlAttribute att in attributes)
            {
                node.Attributes.Remove(att);
            }

            foreach (XmlNode childNode in node.ChildNodes)
            {
                RemoveBlankAttributes(childNode);
            }
        }
        #endregion

        #region XmlToEntityObject
        /// <summary>
        /// Merges an XML tree into entity objects and returns the object for the given node
        /// (possibly null). The element name selects the entity map, and a single-column primary
        /// key attribute selects the object. If no object is held locally it is created with that
        /// key. Matching attributes are then copied onto the object, with an empty value written as
        /// null. Each child element is imported recursively, and the parent's foreign key is then
        /// pointed at the child.
        /// </summary>
        public static IEntityObject ImportXml(ObjectContext objectContext, IEntityObject eo, XmlNode node)
        {
            // When no context is passed, the existing object's context is used, so later lookups
            // and CreateObject calls have a context to run in.
            if (objectContext == null && eo != null)
            {
                objectContext = eo.Context;
            }

            IEntityMap eomap = null;

            eomap = DefaultEntityMapFactory.SharedInstance.GetMap(node.Name, false);

            // The lookup-or-create path runs only for a single-column primary key that is present
            // as an attribute. Composite keys and nodes without the key attribute keep whatever eo
            // was passed in.
            if (objectContext != null && eomap != null && eomap.PrimaryKeyColumns.Length == 1 && node.Attributes[eomap.PrimaryKeyColumns[0]] != null)
            {
                String keyValue = null;

                // An empty key attribute leaves keyValue null. If eo is also null, CreateObject is
                // then called with a null key.
                if (!string.IsNullOrEmpty(node.Attributes[eomap.PrimaryKeyColumns[0]].Value))
                {
                    keyValue = node.Attributes[eomap.PrimaryKeyColumns[0]].Value;
                    // A 32-character key is treated as an undashed GUID and split 8-4-4-4-12. For
                    // example, "0123456789abcdef0123456789abcdef" becomes
                    // "01234567-89ab-cdef-0123-456789abcdef" before the table lookup.
                    if (keyValue.Length == 32)
                    {
                        keyValue = keyValue.Substring(0, 8) + '-' + keyValue.Substring(8, 4) + '-' + keyValue.Substring(12, 4) + '-' + keyValue.Substring(16, 4) + '-' + keyValue.Substring(20);
                    }
                    // LoadRules.LocalOnly restricts the search to objects this context already
                    // holds. A row that exists only in the database is not found here, so the next
                    // step creates a new object.
                    eo = objectContext.GetObjectFromTable(eomap.TableName, keyValue, null, ObjectContext.LoadRules.LocalOnly);
                }

                if (eo == null)
                {
                    eo = objectContext.CreateObject(eomap.ObjectType, keyValue);
                }
            }

            if (eo != null)
            {
                foreach (XmlAttribute att in node.Attributes)
                {
                    if (eo.EntityMap.HasColumn(att.Name))
                    {
                        // SetPropertyPathIfDifferent writes only when the value changes.
                        // Attributes with no matching column are ignored.
                        eo.SetPropertyPathIfDifferent(att.Name, string.IsNullOrEmpty(att.Value) ? null : att.Value);
                    }
                }
            }

            foreach (XmlNode childNode in node.ChildNodes)
            {
                IEntityMap childmap = DefaultEntityMapFactory.SharedInstance.GetMap(childNode.Name);
                IEntityObject childEntityObject = null;

                RelationInfo relation = null;

                // The child object is looked up only when the parent's map has a relation named
                // after the child element. Otherwise the recursive call starts with a null object
                // and finds or creates one from the child's own key.
                if (childmap != null && eo != null && eo.EntityMap.HasRelation(childNode.Name))
                {
                    relation = eo.EntityMap.GetRelationInfo(childNode.Name);
                    // The child is found by the parent node's ParentKey attribute when it is
                    // present and non-empty, and otherwise by the parent object's current
                    // ParentKey property.
                    if (node.Attributes[relation.ParentKey] != null && !String.IsNullOrEmpty(node.Attributes[relation.ParentKey].Value))
                    {
                        childEntityObject = objectContext.GetObjectFromTable(childmap.TableName, node.Attributes[relation.ParentKey].Value, null, ObjectContext.LoadRules.LocalOnly);
                    }
                    else
                    {
                        childEntityObject = objectContext.GetObjectFromTable(childmap.TableName, eo.GetProperty(relation.ParentKey), null, ObjectContext.LoadRules.LocalOnly);
                    }
                }

                childEntityObject = ImportXml(objectContext, childEntityObject, childNode);

                // After the child is imported, the parent's ParentKey is set to the child's
                // ChildKey, so a child that was newly created or re-keyed stays linked. This runs
                // only when the child map has a single primary key column.
                if (eo != null && childEntityObject != null && relation != null && childmap.PrimaryKeyColumns.Length == 1)
                {
                    eo.SetPropertyIfDifferent(relation.ParentKey, childEntityObject.GetProperty( relation.ChildKey ));
                }
            }

            return eo;
        }
        #endregion

        #region Check for Status
        /// <summary>
        /// Opens a fresh remote context named by moduleName and looks for an active integration
        /// partner whose uid equals SystemGuid.eRxWSSureScripts. If none exists, it logs an error,
        /// leaves the out uid as Guid.Empty and returns false. Otherwise it returns true with the
        /// partner's uid in the out parameter.
        /// </summary>
        public static bool IsPharmacyClearinghouseEnabled(this IDBContext dbContext, string moduleName, out Guid pharmacyClearinghouseUid)
        {
            pharmacyClearinghouseUid = Guid.Empty;

            using (var remoteCtx = dbContext.GetObjectContext(moduleName, true))
            {
                var qualifer = new DynamicQualifier();
                qualifer.AppendCondition("IntegrationPartnerUid", DynamicQualifier.ComparisonType.EqualTo, SystemGuid.eRxWSSureScripts);
                qualifer.AppendCondition("Inactive", DynamicQualifier.ComparisonType.EqualTo, false);

                var objCtx = new ListIntegrationPartnerFactory(remoteCtx);
                var fetchSpecs = new FetchSpecification(objCtx.EntityMap);
                fetchSpecs.FetchLimit = 1;
                fetchSpecs.Qualifier = qualifer.Qualifer;

                var partner = objCtx.FindFirst(fetchSpecs);

                if (partner == null)
                {
                    Logging.LogError(Logger, "No active pharmacy clearing house.");
                    return false;
                }

                pharmacyClearinghouseUid = partner.IntegrationPartnerUid;
            }

            return true;
        }

        /// <summary>
        /// partnerName starts as the fixed clearinghouse uid in string form, so a caller still gets
        /// a non-empty name when no partner row exists. When the row exists, its Name is returned
        /// even if the partner is inactive.
        /// </summary>
        public static bool IsIntegrationPartnerEnabled(this IDBContext dbContext, out string partnerName)
        {
            bool ret = false;
            partnerName = SystemGuid.PharmacyClearinghouseSureScriptsUid.ToString();

            using (var remoteCtx = dbContext.GetObjectContext("IsIntegrationPartnerEnabled", true))
            {
                var qualifier = new DynamicQualifier();
                qualifier.AppendCondition("IntegrationPartnerUid", DynamicQualifier.ComparisonType.EqualTo, SystemGuid.PharmacyClearinghouseSureScriptsUid);

                var factory = new ListIntegrationPartnerFactory(remoteCtx);
                var fs = new FetchSpecification(factory.EntityMap);
                fs.Qualifier = qualifier.Qualifer;
                fs.FetchLimit = 1;

                var partner = factory.FindFirst(fs);

                if (partner != null)
                {
                    partnerName = partner.Name;
                    // A DB-null Inactive is treated as disabled. Only an explicit false enables
                    // the partner.
                    if ((partner.IsDBNullValue(ListIntegrationPartner.InactiveColumn) == false) && (partner.Inactive == false))
                    {
                        ret = true;
                    }
                }
            }

            return ret;
        }

        /// <summary>
        /// Returns true only when both checks pass: at least one partner in
        /// eRxNCPDPConstant._eRxServiceIntegrationPartners is active, and the clearinghouse row at
        /// SystemGuid.ListIntegrationPartnerSurescriptseRxServiceUid exists and is active. Both
        /// checks use one remote context.
        /// </summary>
        public static bool IsIntegrationPartnersEnabled(this IDBContext dbContext)
        {
            bool ret = false;

            using (var remoteCtx = dbContext.GetObjectContext("IsIntegrationPartnersEnabled", true))
            {
                var partners = GetIntegrationPartner(remoteCtx, eRxNCPDPConstant._eRxServiceIntegrationPartners);

                // The partner check uses the same rule as IsIntegrationPartnerEnabled: Inactive
                // must be non-null and false. One such partner is enough.
                ret = partners != null
                    && partners.Count > 0
                    && partners.OfType<ListIntegrationPartner>().Any(s => (s.IsDBNullValue(ListIntegrationPartner.InactiveColumn) == false) && (s.Inactive == false));

                if (ret)
                {
                    // The clearinghouse is fetched only when a partner is active, and by uid
                    // regardless of its Inactive value. Its active state is then checked on the
                    // next line.
                    var pharmacyClearinghouse = GetPharmacyClearinghouse(remoteCtx, cyviRix.Prm.BusinessObject.SystemGuid.ListIntegrationPartnerSurescriptseRxServiceUid);

                    ret = pharmacyClearinghouse != null && (pharmacyClearinghouse.IsDBNullValue(ListPharmacyClearinghouse.InactiveColumn) == false) && (pharmacyClearinghouse.Inactive == false);
                }
            }

            return ret;
        }

        #endregion

        #region Response Parser
        /// <summary>
        /// Loads the message as XML and takes the first Content and ParsedContent elements anywhere
        /// in the document. Each one's text goes through FromBase64, so base64 payloads are decoded
        /// and plain text passes through as it is. A missing element leaves its output as an empty
        /// string. Malformed XML throws from LoadXml; the finally block only clears the locals.
        /// </summary>
        public static void DataFromRawMessage(this string message, out string content, out string parsedContent)
        {
            content = String.Empty;
            parsedContent = String.Empty;

            XmlElement elem = null;
            XmlDocument doc = null;

            try
            {
                doc = new XmlDocument();
                doc.LoadXml(message);

                elem = doc.GetElementsByTagName("Content").OfType<XmlElement>().FirstOrDefault();
                if (elem != null)
                {
                    content = elem.InnerText.FromBase64();
                }

                elem = doc.GetElementsByTagName("ParsedContent").OfType<XmlElement>().FirstOrDefault();
                if (elem != null)
                {
                    parsedContent = elem.InnerText.FromBase64();
                }
            }
            finally
            {
                elem = null;
                doc = null;
            }

            return;
        }

        public static void UpdateeRxBenefitsDownloadStatus(this eRxMedicationHistoryOutbound mho, Guid eRxStatusUid)
        {
            try
            {
                // By operator precedence this reads (source is DB-null || source equals the fixed
                // source string) ? false : true. So a missing source, or that exact source,
                // reports unsuccessful and any other source reports successful.
                bool Successful = mho.IsDBNullValue(eRxMedicationHistoryOutbound.eMedHxSourceColumn) || mho.eMedHxSource.Equals("SureScripts") ? false : true;

                // The send response is passed only when its column is not DB-null, and an empty
                // string otherwise. Any exception from the update is logged and swallowed, so
                // callers never see a failure.
                eRxMessageXML.UpdateeRxMedicationHistoryDownloadStatus(mho.Context,
                    mho.PatientUid, mho.ProviderUid,
                    eRxStatusUid,
                    mho.OrderNumber, mho.OrderDateTime, mho.RequestDateFrom, mho.RequestDateTo,
                    Successful,
                    mho.IsDBNullValue(eRxMedicationHistoryOutbound.SendResponseColumn) == false ? mho.SendResponse : string.Empty);
            }
            catch (Exception ex)
            {
                Logging.LogException(Logger, "Error occurs in UpdateeRxBenefitsDownloadStatus\n", ex);
            }
        }

        /// <summary>
        /// Case-sensitive mapping: "A" gives "Approved" and "D" gives "Denied". Anything else,
        /// including "a" and null, keeps the "Unknown" default because the switch has no default
        /// branch.
        /// </summary>
        public static string MapRXResponse(this string responseCode)
        {
            string ret = "Unknown";

            switch (responseCode)
            {
                case "A":
                    ret = "Approved";
                    break;
                case "D":
                    ret = "Denied";
                    break;
            }

            return ret;
        }

        /// <summary>
        /// Null or empty returns false. Otherwise every character must pass Char.IsDigit, and the
        /// loop stops at the first one that fails: "123" gives true, "12a" gives false.
        /// Char.IsDigit also accepts non-ASCII decimal digits. There is no sign, decimal point or
        /// length limit.
        /// </summary>
        public static bool IsNumeric(this string numberString)
        {
            bool isNumeric = false;

            if (!String.IsNullOrEmpty(numberString))
            {
                foreach (Char c in numberString)
                {
                    isNumeric = Char.IsDigit(c);
                    if (isNumeric == false)
                    {
                        break;
                    }
                }
            }

            return isNumeric;
        }

        /// <summary>
        /// Matching is case-insensitive through ToLower, so "FAX", "Fx" and "fax" all give the fax
        /// type. Null or empty returns Guid.Empty, while any other unrecognised text returns
        /// PhoneType_Other, so callers can tell "no type" from "unknown type".
        /// </summary>
        public static Guid MapPhoneType(this string phoneType)
        {
            if (String.IsNullOrEmpty(phoneType))
            {
                return Guid.Empty;
            }

            switch (phoneType.ToLower())
            {
                case "fax":
                case "fx":
                    return SystemGuid.PhoneType_Fax;
                case "wp":
                case "work":
                    return SystemGuid.PhoneType_Work;
                case "cp":
                case "cell":
                    return SystemGuid.PhoneType_Cell;
                case "bn":
                case "pager":
                case "beeper":
                    return SystemGuid.PhoneType_Pager;
                case "hp":
                case "home":
                    return SystemGuid.PhoneType_Home;
                case "np":
                case "night":
                    return SystemGuid.PhoneType_Night;
                default:
                    return SystemGuid.PhoneType_Other;
            }
        }

        /// <summary>
        /// Uses the same three-step lookup as ClinicName: locally held object, then FindObject,
        /// then FindObject inside an ObjectContextUnloadType scope. It returns ClinicMailboxName,
        /// or an empty string when every step misses.
        /// </summary>
        public static string MailboxName(this ObjectContext objectContext)
        {
            var pharmacyClearinghouse = objectContext.GetLocalObject<ListPharmacyClearinghouse>(cyviRix.Prm.BusinessObject.SystemGuid.PharmacyClearinghouseSureScriptsUid);
            if (pharmacyClearinghouse != null)
            {
                return pharmacyClearinghouse.ClinicMailboxName;
            }

            pharmacyClearinghouse = new ListPharmacyClearinghouseFactory(objectContext).FindObject(cyviRix.Prm.BusinessObject.SystemGuid.PharmacyClearinghouseSureScriptsUid);
            if (pharmacyClearinghouse != null)
            {
                return pharmacyClearinghouse.ClinicMailboxName;
            }

            using (new ObjectContextUnloadType(objectContext, typeof(ListPharmacyClearinghouse)))
            {
                pharmacyClearinghouse = new ListPharmacyClearinghouseFactory(objectContext).FindObject(cyviRix.Prm.BusinessObject.SystemGuid.PharmacyClearinghouseSureScriptsUid);
                if (pharmacyClearinghouse != null)
                {
                    return pharmacyClearinghouse.ClinicMailboxName;
                }
            }

            return string.Empty;
        }

        public static ListeRxMessageType GeteRxMessageType(this ObjectContext objectContext, Guid eRxMessageTypeUid)
        {
            return objectContext.FetchObjectGraph<ListeRxMessageType>("LoadeRxMessageType", new object[] { "@eRxMessageTypeUid", eRxMessageTypeUid });
        }

        /// <summary>
        /// Acts only on an outbound whose Successful column is non-null and true. If the response
        /// root has responseCode "AQ" and a non-empty previousRequestID, it saves a new
        /// eRxPRVBRDOutbound row and returns true. That row copies the outbound's clearinghouse and
        /// message type, sets RelatesToMessageID to the previous request id, and stores a copy of
        /// the outbound XML carrying that id as an attribute. In every other case it returns false
        /// and writes nothing. Parse or save errors propagate, and the logger parameter is not
        /// used.
        /// </summary>
        public static bool RetrieveResponseFromQueue(this IDBContext dbContext, string response, eRxPRVBRDOutbound outbound, ILog logger)
        {
            bool ret = false;
            if ((outbound.IsDBNullValue(eRxPRVBRDOutbound.SuccessfulColumn) == false) && outbound.Successful)
            {
                XElement responseElement = null;
                XElement root = null;

                try
                {
                    root = XElement.Parse(response);

                    string responseCode = root.GetAttributeValue<string>("responseCode", string.Empty);

                    if (responseCode.Equals("AQ"))
                    {
                        var previousRequestID = root.GetAttributeValue<string>("previousRequestID", string.Empty);
                        if (!String.IsNullOrEmpty(previousRequestID))
                        {
                            ret = true;

                            // The new row is created and saved in its own remote context, so
                            // nothing pending in the outbound's context is saved here.
                            using (var remoteCtx = dbContext.GetObjectContext("RetrieveResponseFromQueue", true))
                            {
                                var vsFc = new eRxPRVBRDOutboundFactory(remoteCtx);
                                var newLog = vsFc.CreateObject();
                                newLog.PharmacyClearinghouseUid = outbound.PharmacyClearinghouseUid;
                                newLog.eRxMessageTypeUid = outbound.eRxMessageTypeUid;
                                newLog.RelatesToMessageID = previousRequestID;

                                responseElement = XElement.Parse(outbound.MessageXML);
                                responseElement.SetAttributeValue<string>("previousRequestID", previousRequestID, true);

                                newLog.MessageXML = responseElement.ToString();

                                remoteCtx.SaveChanges();
                            }
                        }
                    }
                }
                finally
                {
                    responseElement = null;
                    root = null;
                }
            }

            return ret;
        }

        /// <summary>
        /// True only for the inbound message routing registration type uid. The other Is... checks
        /// below work the same way, each against one SystemGuid value.
        /// </summary>
        public static bool IsInboundMessageRoutingRegistration(this Guid eRxMessageTypeUid)
        {
            return eRxMessageTypeUid.Equals(SystemGuid.eRxMessageType_inboundmessageroutingregistration);
        }

        public static bool IsPharmacyDirectoryDownload(this Guid eRxMessageTypeUid)
        {
            return eRxMessageTypeUid.Equals(SystemGuid.eRxMessageType_pharmacy_download);
        }

        public static bool IsPrescriberDirectoryDownload(this Guid eRxMessageTypeUid)
        {
            return eRxMessageTypeUid.Equals(SystemGuid.eRxMessageType_prescriber_download);
        }

        public static bool IsFormularyDirectoryDownload(this Guid eRxMessageTypeUid)
        {
            return eRxMessageTypeUid.Equals(SystemGuid.eRxMessageType_formulary_download);
        }

        /// <summary>
        /// Reads four attributes from the request's root element, each defaulting to an empty
        /// string when absent. The example above this line shows the expected element. Invalid XML
        /// throws from XElement.Parse, and all outputs are reset to empty before parsing.
        /// </summary>
        public static void FormularyRequestToInfo(this string request, out string PayorID, out string ListType, out string ListTypeID, out string LastDownloadedDate)
        {
            PayorID = string.Empty;
            ListType = string.Empty;
            ListTypeID = string.Empty;
            LastDownloadedDate = string.Empty;

            XElement reqElement = null;

            // <FormularyRequest PayorID="@@SLPayorID@@" ListType="@@ListType@@" ListTypeID="@@ListTypeID@@" LastDownloadedDate="20210101" >
            try
            {
                reqElement = XElement.Parse(request);

                PayorID = reqElement.GetAttributeValue<string>("PayorID", string.Empty);
                ListType = reqElement.GetAttributeValue<string>("ListType", string.Empty);
                ListTypeID = reqElement.GetAttributeValue<string>("ListTypeID", string.Empty);
                LastDownloadedDate = reqElement.GetAttributeValue<string>("LastDownloadedDate", string.Empty);
            }
            finally
            {
                reqElement = null;
            }

            return;
        }

        /// <summary>
        /// Collects XML elements from every direct CompressedData child of the response. Each
        /// payload is unpacked with UnZip and parsed. The result comes from responseXPath when it
        /// is given, otherwise from the root's child elements, otherwise from the root itself. A
        /// null response or one with no CompressedData gives an empty list.
        /// </summary>
        public static List<XElement> Unzip(this XElement responseElement, string responseXPath, bool multipleRootElement)
        {
            var elements = new List<XElement>();

            if (responseElement != null)
            {
                var CompressedDatas = responseElement.XPathSelectElements("CompressedData").ToList();
                if (CompressedDatas != null && CompressedDatas.Count() > 0)
                {
                    foreach (XElement CompressedData in CompressedDatas)
                    {
                        var data = UnZip(CompressedData.Value);
                        if (!String.IsNullOrEmpty(data))
                        {
                            // A payload is skipped when an element already collected has a Value
                            // equal to the decompressed string.
                            if (!elements.Exists(s => s.Value.Equals(data)))
                            {
                                // Directory payloads can hold several sibling top-level elements,
                                // which XElement.Parse rejects. They are wrapped first, so
                                // "<A/><B/>" becomes
                                // "<DirectoryDownloadResponse><A/><B/></DirectoryDownloadResponse>",
                                // and the path or child selection below runs under that root.
                                if (multipleRootElement)
                                {
                                    data = String.Format("<{0}>{1}</{0}>", "DirectoryDownloadResponse", data);
                                }

                                var element = XElement.Parse(data);
                                if (!String.IsNullOrEmpty(responseXPath))
                                {
                                    elements.AddRange(element.XPathSelectElements(responseXPath).ToList());
                                }
                                else if (element.HasElements)
                                {
                                    elements.AddRange(element.Nodes().OfType<XElement>().ToList());
                                }
                                else
                                {
                                    elements.Add(element);
                                }
                            }                            
                        }
                    }
                }
            }

            return elements;
        }

        /// <summary>
        /// Extracts archive entry Idx from a base64 string and returns its text as UTF-8. Null or
        /// empty input returns an empty string. Input that is not base64 is used as raw UTF-8
        /// bytes, and bytes that are not an archive are returned as text. So plain, uncompressed
        /// content comes back as it was, and any other error is rethrown.
        /// </summary>
        public static string UnZip(this string value, int Idx = 0)
        {
            SevenZip.SevenZipExtractor zipper = null;
            string val = String.Empty;

            byte[] buffer = null;

            try
            {
                if (!String.IsNullOrEmpty(value))
                {
                    try
                    {
                        buffer = Convert.FromBase64String(value);
                    }
                    catch (Exception ex)
                    {
                        // Only the invalid-base64 FormatException is caught, by matching its
                        // message text. The raw characters are then handed to the extractor as
                        // UTF-8 bytes, and every other decoding exception is rethrown.
                        if (ex.ToString().Contains("The input is not a valid Base-64 string as it contains a non-base 64 character, more than two padding characters, or an illegal character among the padding characters."))
                        {
                            buffer = Encoding.UTF8.GetBytes(value);
                        }
                        else throw;
                    }

                    val = String.Empty;
                    zipper = new SevenZip.SevenZipExtractor(new System.IO.MemoryStream(buffer));
                    using (var ms = new System.IO.MemoryStream())
                    {
                        zipper.ExtractFile(Idx, ms);
                        val = Encoding.UTF8.GetString(ms.ToArray());
                    }
                }
            }
            catch (Exception ex)
            {
                // When the extractor finds no archive signature, the buffer is not 7-Zip data, so
                // its bytes are decoded directly. buffer is non-null only if decoding got that
                // far; an earlier failure is rethrown.
                if ( ex.ToString().Contains("The stream is invalid or no corresponding signature was found.") && buffer != null)
                {
                    val = Encoding.UTF8.GetString(buffer);                    
                }
                else throw;
            }
            finally
            {
                zipper = null;
                buffer = null;
            }

            return val;
        }
        #endregion

        #region eRxOutbound
        /// <summary>
        /// Changes nothing unless the object is an eRxOutbound with a non-null
        /// RelVisitMedicationUid. It then sets the linked visit medication's eRxStatusUid, or
        /// clears that column to null when no status is given. It does not save.
        /// </summary>
        public static void SeteRxStatus(IEntityObject outbound, Guid? eRxStatusUid)
        {
            if (outbound != null && outbound is eRxOutbound && (outbound.IsDBNullValue(eRxOutboundBase.RelVisitMedicationUidColumn)) == false)
            {
                var rvm = (outbound as eRxOutbound).RelVisitMedication;
                if (eRxStatusUid != null && eRxStatusUid.HasValue)
                {
                    rvm.eRxStatusUid = eRxStatusUid.Value;
                }
                else
                {
                    rvm.SetProperty(RelVisitMedication.eRxStatusUidColumn, null);
                }
            }
        }

        /// <summary>
        /// A null outbound is ignored. Pending changes in its context are saved first, and then the
        /// call is passed to eRxOutbound.CreateSendErrorMessage. Any other entity type throws an
        /// exception naming its table, after the save has already happened.
        /// </summary>
        public static void CreateSendErrorMessage(IEntityObject outbound)
        {
            if (outbound == null)
            {
                return;
            }

            if (outbound.Context.HasChanges)
            {
                outbound.Context.SaveChanges();
            }

            if (outbound is eRxOutbound)
            {
                (outbound as eRxOutbound).CreateSendErrorMessage();
                return;
            }

            throw new Exception(String.Format("CreateSendErrorMessage:{0} is not implemented.", outbound.EntityMap.TableName));
        }

        /// <summary>
        /// A null medication is ignored. eRxStatusUid must have a value, because .Value on an empty
        /// Nullable throws InvalidOperationException. The status uid goes into DataXML, while
        /// Status and StatusMessage are set on the row, and a null status or empty description is
        /// written as null.
        /// </summary>
        public static void SeteRxStatus(RelPatientMedication rpm, Guid? eRxStatusUid, RelPatientMedication.Statuss? status, string description)
        {
            if (rpm == null)
            {
                return;
            }

            rpm.DataXML.eRxStatusUid = eRxStatusUid.Value;
            rpm.SetProperty(RelPatientMedication.StatusColumn, status.HasValue ? (object)status.Value : null);
            rpm.SetProperty(RelPatientMedication.StatusMessageColumn, String.IsNullOrEmpty(description) ? null : description);
        }

        /// <summary>
        /// Same rules as the RelPatientMedication overload, except that eRxStatusUid is written
        /// directly on the visit medication rather than through DataXML. eRxStatusUid must have a
        /// value.
        /// </summary>
        public static void SeteRxStatus(RelVisitMedication rvm, Guid? eRxStatusUid, RelVisitMedication.Statuss? status, string description)
        {
            if (rvm == null)
            {
                return;
            }

            rvm.eRxStatusUid = eRxStatusUid.Value;
            rvm.SetProperty(RelPatientMedication.StatusColumn, status.HasValue ? (object)status.Value : null);
            rvm.SetProperty(RelPatientMedication.StatusMessageColumn, String.IsNullOrEmpty(description) ? null : description);
        }

        /// <summary>
        /// Looks up the visit medication linked to the outbound in the outbound's own context and
        /// updates only Status and StatusMessage, leaving eRxStatusUid alone. Nothing happens when
        /// the outbound is null, the link is DB-null or no row is found. Nothing is saved.
        /// </summary>
        public static void SeteRxStatus(eRxOutbound outbound, RelVisitMedication.Statuss? status, string description)
        {
            if (outbound == null || (outbound.IsDBNullValue(eRxOutboundBase.RelVisitMedicationUidColumn)))
            {
                return;
            }

            var qualifer = new DynamicQualifier();
            qualifer.AppendCondition("RelVisitMedicationUid", DynamicQualifier.ComparisonType.EqualTo, outbound.RelVisitMedicationUid);

            var fs = new FetchSpecification<RelVisitMedication>();
            fs.Qualifier = qualifer.Qualifer;
            fs.FetchLimit = 1;

            var rvm = outbound.Context.GetObject<RelVisitMedication>(fs);
            if (rvm != null)
            {
                rvm.SetProperty(RelPatientMedication.StatusColumn, status.HasValue ? (object)status.Value : null);
                rvm.SetProperty(RelPatientMedication.StatusMessageColumn, String.IsNullOrEmpty(description) ? null : description);
            }
        }
        #endregion

        #region Mapping
        /// <summary>
        /// Opens a dedicated remote context and passes all arguments to
        /// ListeRxMessageType.MapPatient, returning its uid. The context is disposed before
        /// returning.
        /// </summary>
        public static Guid MapPatient(IDBContext dbContext, string lastName, string firstName, string gender, string DOB, string SSN, string PrescriberOrderNumber, string loadSP)
        {
            Guid PatientUid = Guid.Empty;

            using (var remoteCtx = dbContext.GetObjectContext("eRxNorsaviaUtil.MapPatient", true))
            {
                PatientUid = ListeRxMessageType.MapPatient(remoteCtx, lastName, firstName, gender, DOB, SSN, PrescriberOrderNumber, loadSP);
            }

            return PatientUid;
        }

        /// <summary>
        /// Returns the change data for the two message subtypes that carry MessageChangeRxData, a
        /// change request or a prior authorization info request. Any other subtype, or a null
        /// MessageDataXML, throws an exception naming the runtime type. objectContext is not used.
        /// </summary>
        public static MessageChangeRxData ChangeRxData(ObjectContext objectContext, Message outBoundMessage)
        {
            MessageChangeRxData messageChangeRxData = null;

            if (outBoundMessage is Message_Electronic_Rx_Change_Request)
            {
                messageChangeRxData = (outBoundMessage as Message_Electronic_Rx_Change_Request).MessageDataXML;
            }
            else if (outBoundMessage is Message_Electronic_Prior_Authorization_Info_Request)
            {
                messageChangeRxData = (outBoundMessage as Message_Electronic_Prior_Authorization_Info_Request).MessageDataXML;
            }

            if (messageChangeRxData == null)
            {
                throw new Exception(String.Format("Invalid message type:{0}", outBoundMessage.GetType().ToString()));
            }

            return messageChangeRxData;
        }

        /// <summary>
        /// Accepts only refill request messages. Any other type, or a null MessageDataXML, throws
        /// an exception naming the runtime type.
        /// </summary>
        public static MessageRxRefillData RenewalRxData(ObjectContext objectContext, Message outBoundMessage)
        {
            MessageRxRefillData messageRxRefillData = null;
            if (outBoundMessage is Message_Rx_Refill_Request)
            {
                messageRxRefillData = (outBoundMessage as Message_Rx_Refill_Request).MessageDataXML;
            }

            if (messageRxRefillData == null)
            {
                throw new Exception(String.Format("Invalid message type:{0}", outBoundMessage.GetType().ToString()));
            }

            return messageRxRefillData;
        }

        /// <summary>
        /// Passes the call to eRxMessageXML.RetrieveEligibility. Any exception is swallowed after a
        /// fixed error line is logged, and the exception itself is not logged, so callers cannot
        /// tell whether it succeeded.
        /// </summary>
        public static void RetrieveEligibility(ObjectContext objectContext, Guid patientUid, Guid providerUid, Guid userUid)
        {
            try
            {
                eRxMessageXML.RetrieveEligibility(objectContext, patientUid, providerUid, userUid);
            }
            catch (Exception)
            {
                Logging.LogError(eRxNCPDPUtil.Logger, "Error trying to retrieve eligibility");
                return;
            }
        }

        /// <summary>
        /// Finds the provider for a reference number of the given claim format value type through
        /// the "eRxMapReferenceNumberToPhysician" fetch. It succeeds only when every returned row
        /// names the same provider; the name and type arguments are used only to build the error
        /// text. No rows, or a first row with a null provider, gives "No matching provider". Rows
        /// A, A, B stop at the third row with "More than one", and ProviderUid is reset to
        /// Guid.Empty.
        /// </summary>
        public static bool MapReferenceNumberToPhysician(IDBContext dbContext, Guid ClaimFormatValueTypeUid, string sTypeName, string sReferenceType, string sReferenceNumber, ref Guid ProviderUid, ref string errorMessage)
        {
            ProviderUid = Guid.Empty;
            errorMessage = String.Empty;

            using (var remoteCtx = dbContext.GetObjectContext("eRxNorsaviaUtil.MapReferenceNumberToPhysician", true))
            {
                ClaimFormatValueFactory cfvf = new ClaimFormatValueFactory(remoteCtx);
                IEntityObjectList<ClaimFormatValue> cfvs = cfvf.FetchEntityList("eRxMapReferenceNumberToPhysician", "@ClaimFormatValueTypeUid", ClaimFormatValueTypeUid, "@Referencenumber", sReferenceNumber);
                if (cfvs.Count == 0 || cfvs[0].IsDBNullValue(ClaimFormatValue.ProviderUidColumn))
                {
                    errorMessage = "No matching provider found (" + sTypeName + " (" + sReferenceType + "): " + sReferenceNumber + ")";
                    return false;
                }
                else
                {
                    ProviderUid = cfvs[0].ProviderUid;
                    if (cfvs.Count > 1)
                    {
                        Guid testguid = cfvs[0].ProviderUid;
                        foreach (ClaimFormatValue item in cfvs)
                        {
                            if (testguid != item.ProviderUid)
                            {
                                ProviderUid = Guid.Empty;
                                errorMessage = "More than one matching provider found(" + sTypeName + " (" + sReferenceType + "): " + sReferenceNumber + ")";
                                return false;
                            }
                        }
                    }
                }
            }
            return true;
        }

        //These are requested by the pharmacies.  This is workaround to work with the pharmacies. There is no matching SPI
        //qualifier, so they reused the 0B qualifier value.
        public static void MapReferenceType(ref string p_sReferenceType, ref string p_sReferenceNumber)
        {
            // Matching is case-sensitive. The number only has to contain "CTP", not start with it.
            if ("0B" == p_sReferenceType && p_sReferenceNumber.Contains("CTP")) //sReferenceType=0B
            {
                // The type is reassigned before the Substring call, so Length is 3 and exactly
                // three leading characters are dropped: "CTP12345" becomes "12345".
                p_sReferenceType = "CTP";
                p_sReferenceNumber = p_sReferenceNumber.Substring(p_sReferenceType.Length);
            }
        }

        /// <summary>
        /// Maps a case-sensitive qualifier code to a display name and a claim format value type
        /// uid. "ZZZ" and "SPI" both map to SPI, and "HPI" maps to the NPI uid. An unknown code
        /// returns false with the name "Unknown Type", an error message and Guid.Empty.
        /// </summary>
        public static bool MapReferenceType(string sReferenceType, ref string sReferenceTypeName, ref Guid ClaimFormatValueTypeUid, ref string errorMessage)
        {
            ClaimFormatValueTypeUid = Guid.Empty;
            errorMessage = String.Empty;

            switch (sReferenceType)
            {
                case "ZZZ":
                case "SPI":
                    sReferenceTypeName = "SPI";
                    ClaimFormatValueTypeUid = cyviRix.Prm.BusinessObject.SystemGuid.SPIClaimFormatValueTypeUid;
                    break;
                case "1G":
                    sReferenceTypeName = "UPIN";
                    ClaimFormatValueTypeUid = cyviRix.Prm.BusinessObject.SystemGuid.UPINClaimFormatValueTypeUid;
                    break;
                case "DH":
                    sReferenceTypeName = "DEA";
                    ClaimFormatValueTypeUid = cyviRix.Prm.BusinessObject.SystemGuid.DEAClaimFormatValueTypeUid;
                    break;
                case "0B":
                    sReferenceTypeName = "State License Number";
                    ClaimFormatValueTypeUid = cyviRix.Prm.BusinessObject.SystemGuid.StateLicenseNumberClaimFormatValueTypeUid;
                    break;
                case "CTP":
                    sReferenceTypeName = "CTP";
                    ClaimFormatValueTypeUid = cyviRix.Prm.BusinessObject.SystemGuid.CTPClaimFormatValueTypeUid;
                    break;
                case "HPI":
                    sReferenceTypeName = "HPI";
                    ClaimFormatValueTypeUid = cyviRix.Prm.BusinessObject.SystemGuid.NPIClaimFormatValueTypeUid;
                    break;
                case "G1":
                    sReferenceTypeName = "G1";
                    ClaimFormatValueTypeUid = cyviRix.Prm.BusinessObject.SystemGuid.PriorAuthorizationClaimFormatValueTypeUid;
                    break;
                case "1C":
                    sReferenceTypeName = "Medicare Number";
                    ClaimFormatValueTypeUid = cyviRix.Prm.BusinessObject.SystemGuid.MedicareProviderIDClaimFormatValueTypeUid;
                    break;
                case "1D":
                    sReferenceTypeName = "Medicaid Number";
                    ClaimFormatValueTypeUid = cyviRix.Prm.BusinessObject.SystemGuid.MedicaidProviderIDClaimFormatValueTypeUid;
                    break;
                case "SY":
                    sReferenceTypeName = "SSN";
                    ClaimFormatValueTypeUid = cyviRix.Prm.BusinessObject.SystemGuid.SSNClaimFormatValueTypeUid;
                    break;
                case "94":
                    sReferenceTypeName = "File ID";
                    ClaimFormatValueTypeUid = cyviRix.Prm.BusinessObject.SystemGuid.FileIDClaimFormatValueTypeUid;
                    break;
                case "1M":
                    sReferenceTypeName = "PPO Number";
                    ClaimFormatValueTypeUid = cyviRix.Prm.BusinessObject.SystemGuid.PPONumberClaimFormatValueTypeUid;
                    break;
                case "2U":
                    sReferenceTypeName = "Payer Identification Number";
                    ClaimFormatValueTypeUid = cyviRix.Prm.BusinessObject.SystemGuid.PayerIdentificationNumberClaimFormatValueTypeUid;
                    break;
                default:
                    sReferenceTypeName = "Unknown Type";
                    errorMessage = "unsupported reference type for physician: " + sReferenceType;
                    return false;
            }
            return true;
         }

        /// <summary>
        /// Returns Guid.Empty when the data is null, RequestId is DB-null, or the text does not
        /// parse as a GUID, so callers only need to check for Guid.Empty.
        /// </summary>
        public static Guid RequestId(TransmissionData td)
        {
            if (td == null || td.IsDBNullValue(TransmissionData.RequestIdColumn))
            {
                return Guid.Empty;
            }

            Guid requestId;
            if(!Guid.TryParse(td.RequestId, out requestId))
            {
                requestId = Guid.Empty;
            }

            return requestId;
        }

        /// <summary>
        /// Returns Guid.Empty for a null outbound or a DB-null ForeignObjectUid, and the stored uid
        /// otherwise.
        /// </summary>
        public static Guid ForeignObjectUid(TransmissionOutbound tob)
        {
            if (tob == null || tob.IsDBNullValue(TransmissionOutbound.ForeignObjectUidColumn))
            {
                return Guid.Empty;
            }

            return tob.ForeignObjectUid;
        }

        #endregion

        #region Message DataXML

        /// <summary>
        /// Accepts only transmission error messages. Any other type, or a null MessageDataXML,
        /// throws an exception naming the runtime type, matching ChangeRxData and RenewalRxData.
        /// </summary>
        public static MessageElectronicTransmissionErrorData TransmissionErrorData(ObjectContext objectContext, Message outBoundMessage)
        {
            MessageElectronicTransmissionErrorData messageElectronicTransmissionErrorData = null;
            if (outBoundMessage is Message_Electronic_Transmission_Error)
            {
                messageElectronicTransmissionErrorData = (outBoundMessage as Message_Electronic_Transmission_Error).MessageDataXML;
            }

            if (messageElectronicTransmissionErrorData == null)
            {
                throw new Exception(String.Format("Invalid message type:{0}", outBoundMessage.GetType().ToString()));
            }

            return messageElectronicTransmissionErrorData;
        }
        #endregion
    }
}
