/*
 * A charge ticket category: Guid, name, color, display order, and hidden and default-selected
 * flags.
 */
using System;

namespace AppService.Core.Models.ChargeTicket
{
    public class ChargeTicketCategoryDto
    {
        public string Color { get; set; }
        public int DisplayOrder { get; set; }
        public Guid Id { get; set; }
        public bool IsDefaultSelectedCategory { get; set; }
        public bool IsHidden { get; set; }
        public string Name { get; set; }
    }
}
