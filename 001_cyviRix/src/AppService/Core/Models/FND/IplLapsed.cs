/*
 * Pairs an active problem item with a code string, nothing more.
 */
using AppService.Core.Models.FND.ActiveProblem;

namespace AppService.Core.Models.FND
{
    public class IplLapsed
    {
        public ActiveProblemItemDto ActiveProblemItem { get; set; }
        public string Code { get; set; }
    }
}
