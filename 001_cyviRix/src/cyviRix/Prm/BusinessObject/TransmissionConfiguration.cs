/*
 * Holds one transmission setup tied to an integration partner: endpoint URLs, a test-mode flag
 * with its own test URL, a send-attempt limit, extra outbound XML, and several client, machine,
 * connection, credential and AQN strings. Every value is a plain column read and written through
 * GetValue and SetValue. DatabaseMetaData gives the column names of the key and some of these
 * strings as constants for queries written by name.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class TransmissionConfiguration : EntityObject
    {
        public string AdditionalOutboundXML { get { return GetValue<string>(); } set { SetValue(value); } }
        public string DralanoVaultSyncURL { get { return GetValue<string>(); } set { SetValue(value); } }
        public string DralanoVaultURL { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid IntegrationPartnerUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        /// <summary>
        /// MaxSendAttempts is stored as given; no bound is checked here.
        /// </summary>
        public int MaxSendAttempts { get { return GetValue<int>(); } set { SetValue(value); } }
        public string NorsaviaClientID { get { return GetValue<string>(); } set { SetValue(value); } }
        public string NorsaviaDownloadProcessorAQN { get { return GetValue<string>(); } set { SetValue(value); } }
        public string NorsaviaDownloaderAQN { get { return GetValue<string>(); } set { SetValue(value); } }
        public string NorsaviaInboundConnectionID { get { return GetValue<string>(); } set { SetValue(value); } }
        public string NorsaviaMachineID { get { return GetValue<string>(); } set { SetValue(value); } }
        public string NorsaviaMailboxCreationURL { get { return GetValue<string>(); } set { SetValue(value); } }
        public string NorsaviaOutboundConnectionID { get { return GetValue<string>(); } set { SetValue(value); } }
        public string NorsaviaPassword { get { return GetValue<string>(); } set { SetValue(value); } }
        public string NorsaviaSenderAQN { get { return GetValue<string>(); } set { SetValue(value); } }
        public string NorsaviaUsername { get { return GetValue<string>(); } set { SetValue(value); } }
        public string TestDralanoVaultSyncURL { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// TestMode is only a stored flag; nothing in this class chooses between the test and
        /// regular sync URLs.
        /// </summary>
        public bool TestMode { get { return GetValue<bool>(); } set { SetValue(value); } }
        public Guid TransmissionConfigurationUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string TransmissionType { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// Column names as string constants, each equal to its property name, so queries can name
        /// the key and the client, machine, connection, username and password columns without
        /// repeating literals; other columns have no constant here.
        /// </summary>
        public static class DatabaseMetaData { public const string TransmissionConfigurationUid = "TransmissionConfigurationUid"; public const string NorsaviaClientID = "NorsaviaClientID"; public const string NorsaviaMachineID = "NorsaviaMachineID"; public const string NorsaviaInboundConnectionID = "NorsaviaInboundConnectionID"; public const string NorsaviaOutboundConnectionID = "NorsaviaOutboundConnectionID"; public const string NorsaviaUsername = "NorsaviaUsername"; public const string NorsaviaPassword = "NorsaviaPassword"; }
        /// <summary>
        /// Resolves the related partner from IntegrationPartnerUid; setting it writes that key.
        /// </summary>
        public ListIntegrationPartner IntegrationPartner { get { return GetRelatedObject<ListIntegrationPartner>("IntegrationPartnerUid"); } set { SetRelatedObject("IntegrationPartnerUid", value); } }
    }

    public class TransmissionConfigurationFactory : ObjectFactory<TransmissionConfiguration>
    {
        public TransmissionConfigurationFactory(ObjectContext context) : base(context) { }
    }
}
