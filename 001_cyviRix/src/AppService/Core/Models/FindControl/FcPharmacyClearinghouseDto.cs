/*
 * Describes a pharmacy clearinghouse: clinic name, sender id, linked provider Guids and interface
 * details. The interface details hold two ModeSettings sets, one for production and one for test,
 * each with gateway and mailbox URLs, logins and passwords.
 */
namespace AppService.Core.Models.FindControl
{
    public class FcPharmacyClearinghouseDto
    {
        public class InterfaceDetailsDto
        {
            public class ModeSettings
            {
                public string GatewayLoginID { get; set; }
                public string GatewayPassword { get; set; }
                public string GatewayUrl { get; set; }
                public string MailboxName { get; set; }
                public string MailboxPassword { get; set; }
                public string MailboxUrl { get; set; }
            }

            public ModeSettings ProductionModeSettings { get; set; }
            /// <summary>
            /// TestMode only records which set is meant, and choosing between
            /// ProductionModeSettings and TestModeSettings is left to the caller.
            /// </summary>
            public bool TestMode { get; set; }
            public ModeSettings TestModeSettings { get; set; }
        }

        public string ClinicName { get; set; }
        public string ExternalID { get; set; }
        public string Id { get; set; }
        public bool InactivateFaxOnly { get; set; }
        public bool Inactive { get; set; }
        public FcPharmacyClearinghouseDto.InterfaceDetailsDto InterfaceDetails { get; set; }
        public string Notes { get; set; }
        /// <summary>
        /// Provider ids are held as an array that stays null until assigned.
        /// </summary>
        public System.Guid[] Providers { get; set; }
        public string SenderID { get; set; }
    }
}
