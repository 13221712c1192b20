/*
 * Identifies a user group that received a message, by Guid and name.
 */
using System;

namespace AppService.Core.Models.FacilityPortal
{
    public class FacilityPortalMessageUserGroup
    {
        public string Name { get; set; }
        public Guid Uid { get; set; }
    }
}
