namespace AppService.Core.Models.IMO.ImoProblem.Results
{
    public class ImoIplCategorizeDto
    {
        public string Categories { get; set; }
        public string Duplicates { get; set; }
        public string Lapsed { get; set; }
        public string Related { get; set; }
    }
}
