/*
 * Names one active-problem column through ActiveProblemColumns, whatever the type argument.
 */
using AppService.Core.Models.FND.ActiveProblem;

namespace AppService.Core.Models.FNC
{
    public class ColumnItemDto<T>
    {
        public ActiveProblemColumns ColumnName { get; set; }
    }
}
