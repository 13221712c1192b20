/*
 * Links one visit procedure to one visit diagnosis by id, with each side's description and each
 * side's own display order for sorting.
 */
using System;

namespace AppService.Core.Models.FND.FndVisitProcedure
{
    public class VisitProcedureDXAssociationDto
    {
        public string DiagnosisDescription { get; set; }
        public int DisplayOrder { get; set; }
        public string ProcedureDescription { get; set; }
        public int VisitDiagnosisDisplayOrder { get; set; }
        public Guid VisitDiagnosisId { get; set; }
        public Guid VisitProcedureId { get; set; }
    }
}
