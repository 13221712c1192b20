using System;
using System.Collections.Generic;

namespace AppService.Core.Models.ChargeTicket
{
    public class ChargeTicketCategoryDetail
    {
        public enum ChargeTicketType
        {
            ChargeTicket,
            Performed,
            SO,
            SP,
            ServiceOrder,
            ServicePerformed,
            SpecificOrder
        }

        public ChargeTicketCategoryDto ChargeTicketCategory { get; set; }
        public Guid ChargeTicketId { get; set; }
        public IList<Guid> ChildCategories { get; set; }
        public IList<ChargeTicketDetailDto> Items { get; set; }
        public ChargeTicketCategoryDetail.ChargeTicketType TicketType { get; set; }
    }
}
