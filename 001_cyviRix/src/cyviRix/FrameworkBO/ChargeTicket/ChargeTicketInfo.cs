/*
 * Carries one charge ticket's identifying data: provider and patient ids and names, the ticket
 * type and the current user's token type.
 */
using AppService.Core.Models.ChargeTicket;
using AppService.Core.Models.Security;
using System;

namespace cyviRix.FrameworkBO.ChargeTicket
{
    public class ChargeTicketInfo
    {
        public Guid Id { get; set; }

        public Guid ProviderId { get; set; }

        public string ProviderName { get; set; }

        public string PatientName { get; set; }

        public Guid PatientId { get; set; }

        public ChargeTicketCategoryDetail.ChargeTicketType TicketType { get; set; }

        /// <summary>
        /// Computed from TicketType on each read, so it follows any later change to TicketType.
        /// </summary>
        public bool IsPerformed => TicketType == ChargeTicketCategoryDetail.ChargeTicketType.Performed;

        public TokenType CurrentUserTokenType { get; set; }
    }
}
