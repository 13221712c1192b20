/*
 * Carries only the id of a patient health concern history record.
 */
using System;

namespace AppService.Core.Models.FND.FndPatientCarePlan
{
    public class FndHealthConcernDto
    {
        public Guid PatientHealthConcernsHistoryUid { get; set; }
    }
}
