/*
 * Adds organization filters to SearchRequest; Account and LastModifiedDate are nullable, while the
 * identifiers, including the parent organization and partner account, are plain strings.
 */
using System;

namespace Dralerex.Prescribe.Models.ServiceContracts.Directory
{
    public class SurescriptsOrganizationsSearchRequest : SearchRequest
    {
        public string Name { get; set; }
        public string OrganizationId { get; set; }
        public string ParentOrganizationId { get; set; }
        public string DirectAddress { get; set; }
        public SurescriptsAccount? Account { get; set; }
        public string PartnerAccount { get; set; }
        public DateTime? LastModifiedDate { get; set; }
    }
}
