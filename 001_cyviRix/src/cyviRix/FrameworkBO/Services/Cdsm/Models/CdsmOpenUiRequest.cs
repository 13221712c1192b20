/*
 * Carries session, provider, patient and order details (CPT and ICD-10 codes) for opening the CDSM
 * interface. CdsmOpenUiMapper copies it by property name, so a renamed property no longer matches
 * its Persivia counterpart.
 */
namespace cyviRix.FrameworkBO.Services.Cdsm.Models
{
    public class CdsmOpenUiRequest
    {
        public string CustomerUuId { get; set; }
        public string SessionUuId { get; set; }
        public string ProviderNPI { get; set; }
        public string ProviderFirstname { get; set; }
        public string ProviderLastname { get; set; }
        public string PatientFirstname { get; set; }
        public string PatientLastname { get; set; }
        public string PatientDob { get; set; }
        public string PatientMrn { get; set; }
        public string PatientGender { get; set; }
        public string Cpt { get; set; }
        public string Icd10 { get; set; }
    }
}
