namespace AppService.Core.Models.FND
{
    public class IplProblem
    {
        public ActiveProblem.ActiveProblemItemDto ActiveProblemItem { get; set; }
        public string Code { get; set; }
        public IplSortOrder SortOrder { get; set; }
    }
}
