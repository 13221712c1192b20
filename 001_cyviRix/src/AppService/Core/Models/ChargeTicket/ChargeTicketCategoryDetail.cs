using System;
using System.Collections.Generic;

namespace AppService.Core.Models.ChargeTicket
{
    public class ChargeTicketCategoryDetail
    {
        public enum ChargeTicketType
        {
            ChargeTicket,
            SO,
            SP,
            SpecificOrder,
            // The service-order and service-performed tickets go by more than one name (services and repositories
            // of both parts pass one and test the other).
            ServiceOrder = SO,
            ServicePerformed = SP,
            Performed = SP
        }

        public ChargeTicketCategoryDto ChargeTicketCategory { get; set; }
        public Guid ChargeTicketId { get; set; }
        public IList<Guid> ChildCategories { get; set; }
        public IList<ChargeTicketDetailDto> Items { get; set; }
        public ChargeTicketCategoryDetail.ChargeTicketType TicketType { get; set; }
    }
}
