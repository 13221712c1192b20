/*
 * Links a procedure to a visit, with a nullable visit-procedure id.
 */
using System;

namespace AppService.Core.Models.FND.History
{
    public class ImmzVisitProcedureDto
    {
        public ImmzProcedureDto Procedure { get; set; }
        public Guid? VisitProcedureId { get; set; }
        public Guid VisitUid { get; set; }
    }
}
