/*
 * Links a procedure id to vaccine types held as an untyped object.
 */
using System;

namespace AppService.Core.Models.FND.History
{
    public class ProcedureTypeofVaccineDto
    {
        public Guid ProcedureId { get; set; }
        public object TypeofVaccines { get; set; }
    }
}
