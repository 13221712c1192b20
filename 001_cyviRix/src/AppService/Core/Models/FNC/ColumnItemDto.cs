namespace AppService.Core.Models.FNC
{
    public class ColumnItemDto<T>
    {
        public AppService.Core.Models.FND.ActiveProblem.ActiveProblemColumns ColumnName { get; set; }
    }
}
