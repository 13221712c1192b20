/*
 * Treats two MacroAddDxDto items as equal only when their LexicalCode values match exactly, so
 * hash-based collections keep one entry per code.
 */
using AppService.Core.Models.FND.Macros;
using AppService.Core.Models.Macros;
using System.Collections.Generic;

namespace cyviRix.FrameworkBO.FND
{
    public class MacroDxComparer : IEqualityComparer<MacroAddDxDto>
    {
        public bool Equals(MacroAddDxDto x, MacroAddDxDto y)
        {
            // A null never equals anything, not even another null, so two null entries stay
            // separate.
            if (x == null || y == null)
                return false;

            return x.LexicalCode == y.LexicalCode;
        }

        public int GetHashCode(MacroAddDxDto obj)
        {
            if (obj == null)
                return 0;

            return obj.LexicalCode.GetHashCode();
        }
    }
}
