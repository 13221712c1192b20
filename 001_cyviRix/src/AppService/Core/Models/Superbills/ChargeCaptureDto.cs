namespace AppService.Core.Models.Superbills
{
    public class ChargeCaptureDto
    {
        public string ChargeCaptureId { get; set; }
        public object Diagnoses { get; set; }
        public string ExternalId { get; set; }
        public bool IsHistory { get; set; }
        public bool IsInvalid { get; set; }
        public bool IsSuperbill { get; set; }
        public string Patient { get; set; }
        public object Procedures { get; set; }
        public bool SessionSupport { get; set; }
    }
}
