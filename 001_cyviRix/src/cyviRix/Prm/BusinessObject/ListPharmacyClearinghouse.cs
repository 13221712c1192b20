/*
 * Holds the settings for one pharmacy clearinghouse row: identity fields, two parallel connection
 * sets prefixed Production and QA, and flags for how pharmacy lists are taken in. Every property
 * passes its value straight to or from its column, with no checking or conversion. This class does
 * not itself choose between the two connection sets, and TestMode is just another stored flag.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ListPharmacyClearinghouse : EntityObject
    {
        /// <summary>
        /// AssemblyQualifiedName is kept only as a string; nothing here loads or checks a type from
        /// it.
        /// </summary>
        public string AssemblyQualifiedName { get { return GetValue<string>(); } set { SetValue(value); } }
        public string ClinicMailboxName { get { return GetValue<string>(); } set { SetValue(value); } }
        public string ClinicName { get { return GetValue<string>(); } set { SetValue(value); } }
        public string ExternalID { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// GetFullPharmacyList and InactivateFaxOnly are only stored flags; this class attaches no
        /// behaviour to them.
        /// </summary>
        public bool GetFullPharmacyList { get { return GetValue<bool>(); } set { SetValue(value); } }
        public bool InactivateFaxOnly { get { return GetValue<bool>(); } set { SetValue(value); } }
        public bool Inactive { get { return GetValue<bool>(); } set { SetValue(value); } }
        public string Name { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Notes { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid PharmacyClearinghouseUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        /// <summary>
        /// The Production and QA groups mirror each other field for field: GatewayUrl,
        /// HTTPPassword, HTTPUserName, MailboxName, MailboxPassword, MailboxUrl and PlatformRxUrl.
        /// </summary>
        public string ProductionGatewayUrl { get { return GetValue<string>(); } set { SetValue(value); } }
        public string ProductionHTTPPassword { get { return GetValue<string>(); } set { SetValue(value); } }
        public string ProductionHTTPUserName { get { return GetValue<string>(); } set { SetValue(value); } }
        public string ProductionMailboxName { get { return GetValue<string>(); } set { SetValue(value); } }
        public string ProductionMailboxPassword { get { return GetValue<string>(); } set { SetValue(value); } }
        public string ProductionMailboxUrl { get { return GetValue<string>(); } set { SetValue(value); } }
        public string ProductionPlatformRxUrl { get { return GetValue<string>(); } set { SetValue(value); } }
        public string QAGatewayUrl { get { return GetValue<string>(); } set { SetValue(value); } }
        public string QAHTTPPassword { get { return GetValue<string>(); } set { SetValue(value); } }
        public string QAHTTPUserName { get { return GetValue<string>(); } set { SetValue(value); } }
        public string QAMailboxName { get { return GetValue<string>(); } set { SetValue(value); } }
        public string QAMailboxPassword { get { return GetValue<string>(); } set { SetValue(value); } }
        public string QAMailboxUrl { get { return GetValue<string>(); } set { SetValue(value); } }
        public string QAPlatformRxUrl { get { return GetValue<string>(); } set { SetValue(value); } }
        public string SenderID { get { return GetValue<string>(); } set { SetValue(value); } }
        public bool TestMode { get { return GetValue<bool>(); } set { SetValue(value); } }
        /// <summary>
        /// UserDefined is a short here, unlike the int column of the same name on
        /// ListObservationItem.
        /// </summary>
        public short UserDefined { get { return GetValue<short>(); } set { SetValue(value); } }
        /// <summary>
        /// Gives the Inactive column's name as a string for queries written by name, so it has to
        /// keep matching the Inactive property.
        /// </summary>
        public const string InactiveColumn = "Inactive";
    }

    public class ListPharmacyClearinghouseFactory : ObjectFactory<ListPharmacyClearinghouse>
    {
        public ListPharmacyClearinghouseFactory(ObjectContext context) : base(context) { }
    }
}
