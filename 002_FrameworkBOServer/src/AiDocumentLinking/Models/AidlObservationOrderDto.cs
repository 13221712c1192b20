/*
 * Describes an observation order for linking: its patient, visit and visit date, result status and
 * optional accession number.
 */
namespace FrameworkBO.Server.AiDocumentLinking.Models
{
    public class AIdlObservationOrderDto
    {
        public Guid ObservationOrderId { get; set; }
        public Guid PatientId { get; set; }
        public int ResultStatusID { get; set; }
        public string? AccessionNumber { get; set; }
        public Guid VisitId { get; set; }
        public DateTime? VisitDate { get; set; }
    }
}
