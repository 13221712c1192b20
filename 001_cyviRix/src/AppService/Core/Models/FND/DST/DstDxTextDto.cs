/*
 * One stored text with its DxDto, the visit and date it belongs to, a history id and key, a
 * read-only flag, optional macros, and signals that immunizations changed or drug screening should
 * run.
 */
using System;
using System.Collections.Generic;

using cyviRix.Prm.BusinessObject;

namespace AppService.Core.Models.FND.DST
{
    public class DstDxTextDto
    {
        public DxDto Dx { get; set; }
        public bool ImmunizationsChanged { get; set; }
        public List<string> OptionalMacros { get; set; }
        public Guid PatientProblemDiagnosisHistoryId { get; set; }
        public Guid Pk { get; set; }
        public bool ReadOnly { get; set; }
        public bool ShouldRunDrugScreening { get; set; }
        public string Text { get; set; }
        public DateTime? VisitDate { get; set; }
        public Guid VisitId { get; set; }
    }
}
