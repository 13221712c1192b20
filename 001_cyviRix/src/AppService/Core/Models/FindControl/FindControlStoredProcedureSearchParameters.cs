/*
 * Collects search inputs: the text, the columns to search, a row limit, an inactive flag, and
 * flags for a wildcard at the start and at the end of the text.
 */
using System.Collections.Generic;

namespace AppService.Core.Models.FindControl
{
    public class FindControlStoredProcedureSearchParameters
    {
        public bool BeginningWildCard { get; set; }
        public bool EndingWildCard { get; set; }
        public int MaxRows { get; set; }
        public List<string> SearchColumns { get; set; }
        public string SearchText { get; set; }
        public bool ShowInactive { get; set; }
    }
}
