/*
 * A charge capture as it is returned: an id, an external id, history, invalid, superbill and
 * session flags, a patient reference, and lists of diagnoses and procedures. Each procedure points
 * to diagnoses through a list of Guids.
 */
using System;
using System.Collections.Generic;

namespace AppService.Core.Models.Superbills
{
    public class ChargeCaptureDto
    {
        public class ChargeCaptureDiagnosisDto
        {
            public Guid ChargeCaptureDiagnosisId { get; set; }
            public string Name { get; set; }
        }

        public class ChargeCaptureProcedureDto
        {
            public string Name { get; set; }
            /// <summary>
            /// Typed as IEnumerable, so it may be a deferred sequence that runs again each time it
            /// is enumerated.
            /// </summary>
            public IEnumerable<Guid> DiagnosesList { get; set; }
        }

        public class PatientDto
        {
            public Guid Id { get; set; }
        }

        /// <summary>
        /// A string here but a nullable Guid in ChargeCaptureCommandDto, so converting between the
        /// two requires parsing.
        /// </summary>
        public string ChargeCaptureId { get; set; }
        public List<ChargeCaptureDiagnosisDto> Diagnoses { get; set; }
        public string ExternalId { get; set; }
        public bool IsHistory { get; set; }
        public bool IsInvalid { get; set; }
        public bool IsSuperbill { get; set; }
        public PatientDto Patient { get; set; }
        public List<ChargeCaptureProcedureDto> Procedures { get; set; }
        public bool SessionSupport { get; set; }
    }
}
