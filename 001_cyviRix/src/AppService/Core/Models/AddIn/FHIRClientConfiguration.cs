namespace AppService.Core.Models.AddIn
{
    public class FHIRClientConfiguration
    {
        public bool AllowPatientBanner { get; set; }
        public string ClientUrl { get; set; }
        public object Items { get; set; }
        public bool PatientContext { get; set; }
        public string UId { get; set; }
        public bool VisitContext { get; set; }
    }
}
