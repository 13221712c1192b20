/*
 * A command that saves a charge capture: patient and provider Guids, an optional ChargeCaptureId,
 * a superbill flag, and lists of the nested diagnosis and procedure types. Neither list is
 * initialized, so both may be null.
 */
using System;
using System.Collections.Generic;

namespace AppService.Core.Models.Superbills
{
    public class ChargeCaptureCommandDto
    {
        public class ChargeCaptureProcedure
        {
        }

        public class ChargeCaptureDiagnosis
        {
            public string Description { get; set; }
        }

        public Guid? ChargeCaptureId { get; set; }
        public bool IsSuperbill { get; set; }
        public Guid PatientId { get; set; }
        public List<ChargeCaptureDiagnosis> Diagnoses { get; set; }
        public List<ChargeCaptureProcedure> Procedures { get; set; }
        public Guid ProviderId { get; set; }
    }
}
