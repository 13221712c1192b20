/*
 * One problem or diagnosis: name, codes held in Code9 and Code10, optional active date, and
 * history and grouping Guids.
 */
using System;

namespace AppService.Core.Models.CarePlan
{
    public class PatientProblemDiagnosisItemDto
    {
        public DateTime? ActiveDate { get; set; }
        public string Code10 { get; set; }
        public string Code9 { get; set; }
        public Guid GroupingUid { get; set; }
        public string Name { get; set; }
        public Guid PatientProblemDiagnosisHistoryUid { get; set; }
    }
}
