/*
 * A DTO carrying one transmission configuration. It holds the transmission type, a send-attempt
 * limit, extra outbound XML, a test-mode flag, a vault sync URL, and client, machine, login and
 * mailbox settings for Norsavia.
 */
using System;

namespace cyviRix.FrameworkBO.Repositories.Models
{
    public class TransmissionConfigurationDto
    {
        public Guid TransmissionConfigurationUid { get; set; }

        public string TransmissionType { get; set; }

        /// <summary>
        /// A plain int with no bound enforced here, so any range checks belong to the consumers.
        /// </summary>
        public int MaxSendAttempts { get; set; }

        public string AdditionalOutboundXml { get; set; }

        public string DralanoVaultSyncUrl { get; set; }

        public string NorsaviaClientId { get; set; }

        public string NorsaviaMachineId { get; set; }

        public string NorsaviaDownloadProcessorAqn { get; set; }

        public string NorsaviaDownloaderAqn { get; set; }

        public string NorsaviaSenderAqn { get; set; }

        public bool TestMode { get; set; }

        public string NorsaviaUserName { get; set; }

        public string NorsaviaPassword { get; set; }

        public string NorsaviaMailboxCreationUrl { get; set; }
    }
}
