/*
 * Carries the result of an electronic case report submission: the server address, patient and
 * encounter identifiers, submitted message version and payload text.
 */
using System;

namespace cyviRix.FrameworkBO.WebServices.RestClients.ElectronicCaseReporting.DTO
{
    public class eCRResponse
    {
        public string fhirServerURL { get; set; }
        public Guid patientId { get; set; }
        public Guid encounterId { get; set; }
        public string submittedMessageVersionId { get; set; }
        public string payload { get; set; }
    }
}
