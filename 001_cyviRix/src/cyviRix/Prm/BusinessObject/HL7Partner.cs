/*
 * Holds one HL7 partner's connection and web service settings, its related lists and two helpers.
 * Each related list, such as HL7PartnerMessageHL7Partner, holds the rows whose HL7PartnerUid
 * equals this partner's key; that list is the other side of HL7PartnerMessage.HL7Partner.
 * GetRestTabValue reads one setting out of the XML in RestTabXML. The static
 * ConvertCommaByteListToCharArray turns a comma separated byte list into characters. Neither
 * helper writes back to the row.
 */
using System;
using Neo.Core;
using Neo.Framework;
using System.Linq;
using System.Xml.Linq;

namespace cyviRix.Prm.BusinessObject
{
    public class HL7Partner : EntityObject
    {
        public string ClientID { get { return GetValue<string>(); } set { SetValue(value); } }
        public string DralanoURL { get { return GetValue<string>(); } set { SetValue(value); } }
        public string ExternalId { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Dsn { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// The ...Null properties pass their column name, such as "FTPPort", in the call because it
        /// differs from the property name, and each reads as null when no value is stored.
        /// </summary>
        public int? FTPPortNull { get { return GetValue<int?>("FTPPort"); } set { SetValue(value, "FTPPort"); } }
        public bool? FTPSecureServerNull { get { return GetValue<bool?>("FTPSecureServer"); } set { SetValue(value, "FTPSecureServer"); } }
        public IEntityObjectList<HL7IdMap> HL7IdMapHL7Partner { get { return GetRelatedObjects<HL7IdMap>("HL7PartnerUid"); } }
        public IEntityObjectList<HL7PartnerMessage> HL7PartnerMessageHL7Partner { get { return GetRelatedObjects<HL7PartnerMessage>("HL7PartnerUid"); } }
        public Guid HL7PartnerUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string HL7XmlStructure { get { return GetValue<string>(); } set { SetValue(value); } }
        public string InboundConnID { get { return GetValue<string>(); } set { SetValue(value); } }
        public int? KeepAliveIntervalNull { get { return GetValue<int?>("KeepAliveInterval"); } set { SetValue(value, "KeepAliveInterval"); } }
        public IEntityObjectList<ListLabBillCode> ListLabBillCodeHL7Partner { get { return GetRelatedObjects<ListLabBillCode>("HL7PartnerUid"); } }
        public string MachineID { get { return GetValue<string>(); } set { SetValue(value); } }
        public string MailboxURL { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Name { get { return GetValue<string>(); } set { SetValue(value); } }
        public string OutboundConnID { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// Password and the WS credential values are plain string columns, and nothing in this
        /// class transforms them.
        /// </summary>
        public string Password { get { return GetValue<string>(); } set { SetValue(value); } }
        public IEntityObjectList<PatientPartnerTransaction> PatientPartnerTransactionHL7Partner { get { return GetRelatedObjects<PatientPartnerTransaction>("HL7PartnerUid"); } }
        public int? QueueLengthNull { get { return GetValue<int?>("QueueLength"); } set { SetValue(value, "QueueLength"); } }
        public int? ReceivePortNull { get { return GetValue<int?>("ReceivePort"); } set { SetValue(value, "ReceivePort"); } }
        public IEntityObjectList<RelHL7PartnerInsurancePlan> RelHL7PartnerInsurancePlanHL7Partner { get { return GetRelatedObjects<RelHL7PartnerInsurancePlan>("HL7PartnerUid"); } }
        public IEntityObjectList<RelHL7PartnerPatientConsent> RelHL7PartnerPatientConsentHL7Partner { get { return GetRelatedObjects<RelHL7PartnerPatientConsent>("HL7PartnerUid"); } }
        public string RestTabXML { get { return GetValue<string>(); } set { SetValue(value); } }
        public int? SendPortNull { get { return GetValue<int?>("SendPort"); } set { SetValue(value, "SendPort"); } }
        /// <summary>
        /// TestMode and Inactive are plain, non-nullable bools, unlike the FTP and port settings.
        /// </summary>
        public bool TestMode { get { return GetValue<bool>(); } set { SetValue(value); } }
        public IEntityObjectList<TransmissionData> TransmissionDataHL7Partner { get { return GetRelatedObjects<TransmissionData>("HL7PartnerUid"); } }
        public string Username { get { return GetValue<string>(); } set { SetValue(value); } }
        public string WSApiKey { get { return GetValue<string>(); } set { SetValue(value); } }
        public string WSAuthenticateURL { get { return GetValue<string>(); } set { SetValue(value); } }
        public string WSClientId { get { return GetValue<string>(); } set { SetValue(value); } }
        public string WSClientSecret { get { return GetValue<string>(); } set { SetValue(value); } }
        public string WSOrderURL { get { return GetValue<string>(); } set { SetValue(value); } }
        public string WSPassword { get { return GetValue<string>(); } set { SetValue(value); } }
        public string WSResultURL { get { return GetValue<string>(); } set { SetValue(value); } }
        public string WSUsername { get { return GetValue<string>(); } set { SetValue(value); } }
        public bool Inactive { get { return GetValue<bool>(); } set { SetValue(value); } }
        public string TransmissionSettings { get { return GetValue<string>(); } set { SetValue(value); } }

        /// <summary>The value of the named setting in RestTabXML (the first element of that name); "" when absent.</summary>
        public string GetRestTabValue(string name)
        {
            // Null or empty XML gives "" without parsing, so an unset RestTabXML is treated like a
            // missing setting.
            if (string.IsNullOrEmpty(RestTabXML))
                return "";
            // XElement.Parse throws on malformed XML, and a name that is not a valid XML name
            // throws too. DescendantsAndSelf includes the root and matches an exact,
            // case-sensitive local name with no namespace, and only the first match in document
            // order counts. For example, with "<S><Port>21</Port></S>", the name "Port" gives
            // "21".
            XElement element = XElement.Parse(RestTabXML).DescendantsAndSelf(name).FirstOrDefault();
            // Value joins all the text inside the element, so a match that has children returns
            // their text run together, and an empty element returns "" just as an absent one does.
            return element != null ? element.Value : "";
        }

        /// <summary>"13,10" -> { '\r', '\n' }: the characters of a comma separated list of byte values.</summary>
        public static char[] ConvertCommaByteListToCharArray(string byteList)
        {
            // Null or empty input returns an empty array rather than throwing.
            if (string.IsNullOrEmpty(byteList))
                return new char[0];
            // Blank entries from extra commas are skipped, so " 9, ,10" gives two characters.
            // byte.Parse throws on any entry that is not a whole number from 0 to 255, and each
            // byte becomes the char with that same code.
            return byteList.Split(',').Where(b => b.Trim().Length > 0).Select(b => (char)byte.Parse(b.Trim())).ToArray();
        }
    }

    public class HL7PartnerFactory : ObjectFactory<HL7Partner>
    {
        public HL7PartnerFactory(ObjectContext context) : base(context) { }
    }
}
