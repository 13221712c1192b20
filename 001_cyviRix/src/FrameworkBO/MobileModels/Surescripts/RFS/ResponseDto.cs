/*
 * Wraps one RFS reply with the same shape as the PMBC response, but Medications and Metric use the
 * RFS MedicationDto and MetricDto.
 */
namespace AppService.Core.Models.Surescripts.RFS
{
    public class ResponseDto
    {
        public StatusEnum Status { get; set; }

        public string ResponseID { get; set; }

        public bool? HasFormulary { get; set; }

        public bool IsSubstitutePreferred { get; set; }

        public MedicationDto[] Medications { get; set; }
        
        public TransmitStatusDto TransmitStatus { get; set; }

        public MetricDto Metric { get; set; }

        public string Parameters { get; set; }
    }
}
