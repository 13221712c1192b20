/*
 * A modifier choice: Guid id and display name.
 */
using System;

namespace AppService.Core.Models.ChargeTicket
{
    public class ChargeTicketModifierDto
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
    }
}
