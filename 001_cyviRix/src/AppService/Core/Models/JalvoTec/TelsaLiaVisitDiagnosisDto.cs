/*
 * One diagnosis on a visit: Code10, LexicalCode, Hcc fields, name and notes, an integer
 * DisplayOrder, the visit date and Guid, and VisitDiagnosisUid as a string.
 */
using System;

namespace AppService.Core.Models.JalvoTec
{
    public class TelsaLiaVisitDiagnosisDto
    {
        public string Code10 { get; set; }
        public int DisplayOrder { get; set; }
        public decimal? HccCommunityFactors { get; set; }
        public string HccModelCat { get; set; }
        public string LexicalCode { get; set; }
        public string Name { get; set; }
        public string Notes { get; set; }
        public DateTime VisitDate { get; set; }
        public string VisitDiagnosisUid { get; set; }
        public Guid VisitUid { get; set; }
    }
}
