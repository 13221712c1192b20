/*
 * Data holder that links an account number to a patient and an account responsible party.
 */
using System;

namespace FrameworkBO.Server.InteliChart.Models
{
    public class PatientAccountNumberOutOfDateDto
    {
        public string AccountNumber { get; set; }
        public Guid PatientUid { get; set; }
        public Guid AccountResponsiblePartyUid { get; set; }
    }
}
