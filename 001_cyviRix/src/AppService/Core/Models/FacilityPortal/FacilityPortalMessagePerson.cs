/*
 * Identifies a message sender or recipient by Guid, with first and last name.
 */
using System;

namespace AppService.Core.Models.FacilityPortal
{
    public class FacilityPortalMessagePerson
    {
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public Guid Uid { get; set; }
    }
}
