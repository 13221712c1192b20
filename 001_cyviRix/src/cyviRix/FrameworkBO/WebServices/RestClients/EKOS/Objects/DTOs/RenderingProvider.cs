/*
 * Has the same fields as Provider, with RemoteRenderingProviderID in place of RemoteProviderID and
 * TaxonomyCode placed last. The two classes share no base type, so a field added to one is not
 * added to the other.
 */
using System;

namespace cyviRix.FrameworkBO.WebServices.RestClients.EKOS.Objects.DTOs
{
    public class RenderingProvider
    {
        public string MessageID { get; set; }
        public string RemoteRenderingProviderID { get; set; }
        public string LastName { get; set; }
        public string FirstName { get; set; }
        public string MiddleName { get; set; }
        public string MedicareID { get; set; }
        public string MedicaidID { get; set; }
        public string BCBSID { get; set; }
        public string NPI { get; set; }
        public string TaxID { get; set; }
        public string ID1Name { get; set; }
        public string ID1Value { get; set; }
        public DateTime? RemoteUpdatedOn { get; set; }
        public string RemoteUserID { get; set; }
        public string TaxonomyCode { get; set; }
    }
}
