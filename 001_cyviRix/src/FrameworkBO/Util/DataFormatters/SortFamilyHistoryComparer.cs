/*
 * Orders PatientFamilyHistory objects, given as object, by relationship name and then by the
 * relative's name, ignoring case in both.
 */
using System;
using System.Collections;
using cyviRix.Prm.BusinessObject;

namespace FrameworkBO.Util.DataFormatters
{
    /// <summary>Orders family history rows by relationship name, then by the relative's name.</summary>
    public class SortFamilyHistoryComparer : IComparer
    {
        public int Compare(object x, object y)
        {
            var a = (PatientFamilyHistory)x;
            var b = (PatientFamilyHistory)y;
            // A missing relationship gives a null name, which string.Compare sorts before any
            // non-null name.
            int result = string.Compare(a.HxRelationship?.Name, b.HxRelationship?.Name, StringComparison.OrdinalIgnoreCase);
            return result != 0 ? result : string.Compare(a.Name, b.Name, StringComparison.OrdinalIgnoreCase);
        }
    }
}
