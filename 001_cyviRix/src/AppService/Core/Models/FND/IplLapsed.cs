namespace AppService.Core.Models.FND
{
    public class IplLapsed
    {
        public AppService.Core.Models.FND.ActiveProblem.ActiveProblemItemDto ActiveProblemItem { get; set; }
        public string Code { get; set; }
    }
}
