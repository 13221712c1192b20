/*
 * One patient problem history row: Code10 and Code9 strings, an optional HccCommunityFactors
 * decimal, HccModelCat, Inactive and IsPatientProblem flags, three dates, and problem, visit and
 * Pk Guids.
 */
using System;

namespace AppService.Core.Models.JalvoTec
{
    public class JalvoTecPatientProblemHxDto
    {
        public string Code10 { get; set; }
        public string Code9 { get; set; }
        public decimal? HccCommunityFactors { get; set; }
        public string HccModelCat { get; set; }
        public bool Inactive { get; set; }
        public bool IsPatientProblem { get; set; }
        /// <summary>
        /// The three dates are non-nullable, so an unset date holds DateTime.MinValue rather than
        /// null. VisitDiagnosisUid is a string, while VisitUid is a Guid.
        /// </summary>
        public DateTime LastDiagnosisDate { get; set; }
        public string LexicalCode { get; set; }
        public string Name { get; set; }
        public string Notes { get; set; }
        public DateTime OnsetDate { get; set; }
        public Guid PatientProblemUid { get; set; }
        public Guid Pk { get; set; }
        public DateTime VisitDate { get; set; }
        public string VisitDiagnosisUid { get; set; }
        public Guid VisitUid { get; set; }
    }
}
