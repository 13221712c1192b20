/*
 * Treats two MacroAddProceduresDto items as equal when their ProcedureId values match ignoring
 * letter case, so "ab1" and "AB1" count as one entry.
 */
using AppService.Core.Models.FND.Macros;
using AppService.Core.Models.Macros;
using System.Collections.Generic;

namespace cyviRix.FrameworkBO.FND
{
    public class MacroProcedureComparer : IEqualityComparer<MacroAddProceduresDto>
    {
        public bool Equals(MacroAddProceduresDto x, MacroAddProceduresDto y)
        {
            if (x == null || y == null)
                return false;

            return x.ProcedureId.ToLower() == y.ProcedureId.ToLower();
        }

        public int GetHashCode(MacroAddProceduresDto obj)
        {
            if (obj == null)
                return 0;

            // Hashes the same lowercased form that Equals compares, so case variants land in one
            // bucket and are then found equal.
            return obj.ProcedureId.ToLower().GetHashCode();
        }
    }
}
