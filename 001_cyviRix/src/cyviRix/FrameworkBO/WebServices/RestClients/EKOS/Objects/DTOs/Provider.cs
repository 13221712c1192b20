/*
 * Record of a provider: name parts, remote id, and program, tax, NPI and taxonomy identifiers,
 * plus remote update time and user. Posting nests it directly. Every identifier is a string, so
 * leading zeros and non-digit characters are kept as given.
 */
using System;

namespace cyviRix.FrameworkBO.WebServices.RestClients.EKOS.Objects.DTOs
{
    public class Provider
    {
        public string MessageID { get; set; }
        public string RemoteProviderID { get; set; }
        public string LastName { get; set; }
        public string FirstName { get; set; }
        public string MiddleName { get; set; }
        public string MedicareID { get; set; }
        public string MedicaidID { get; set; }
        public string BCBSID { get; set; }
        public string NPI { get; set; }
        public string TaxID { get; set; }
        public string TaxonomyCode { get; set; }
        public string ID1Name { get; set; }
        public string ID1Value { get; set; }
        public DateTime? RemoteUpdatedOn { get; set; }
        public string RemoteUserID { get; set; }
    }
}
