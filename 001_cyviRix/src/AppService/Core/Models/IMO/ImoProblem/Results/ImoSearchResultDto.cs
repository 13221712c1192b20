namespace AppService.Core.Models.IMO.ImoProblem.Results
{
    public class ImoSearchResultDto
    {
        public object Results { get; set; }
    }
}
