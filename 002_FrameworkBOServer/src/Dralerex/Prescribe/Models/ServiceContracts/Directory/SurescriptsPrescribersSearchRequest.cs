/*
 * Adds prescriber directory filters to SearchRequest: name parts, clinic, location, identifiers,
 * organization, direct address and account.
 */
using System;

namespace Dralerex.Prescribe.Models.ServiceContracts.Directory
{
    public class SurescriptsPrescribersSearchRequest : SearchRequest
    {
        public string FirstName { get; set; }
        public string MiddleName { get; set; }
        public string LastName { get; set; }
        public string ClinicName { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string Zip { get; set; }
        public string NPI { get; set; }
        public string DEA { get; set; }
        /// <summary>
        /// The only array in this request: several SPI values may be sent, while NPI and DEA take a
        /// single string each.
        /// </summary>
        public string[] SPI { get; set; }
        public string OrganizationId { get; set; }
        public string DirectAddress { get; set; }
        public SurescriptsAccount? Account { get; set; }
        public string PartnerAccount { get; set; }
        public DateTime? LastModifiedDate { get; set; }
    }
}
