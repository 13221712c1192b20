/*
 * Wraps one PMBC reply: status, id, formulary flag, medications, transmit status, metrics and
 * parameters. MedicationDto and MetricDto bind to the PMBC types, because the current namespace
 * wins over the imported RFS one.
 */
using AppService.Core.Models.Surescripts.RFS;

namespace AppService.Core.Models.Surescripts.PMBC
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
