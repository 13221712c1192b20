/*
 * An active problem item with its code and an IplSortOrder holding two integer sort keys, alpha
 * and imo.
 */
using AppService.Core.Models.FND.ActiveProblem;

namespace AppService.Core.Models.FND
{
    public class IplProblem
    {
        public ActiveProblemItemDto ActiveProblemItem { get; set; }
        public string Code { get; set; }
        public IplSortOrder SortOrder { get; set; }
    }
}
