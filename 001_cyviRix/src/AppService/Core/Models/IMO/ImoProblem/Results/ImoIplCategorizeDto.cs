namespace AppService.Core.Models.IMO.ImoProblem.Results
{
    public class ImoIplCategorizeDto
    {
        public AppService.Core.Models.FND.IplCategories[] Categories { get; set; }
        public AppService.Core.Models.FND.IplDuplicates[] Duplicates { get; set; }
        public AppService.Core.Models.FND.IplLapsed[] Lapsed { get; set; }
        public AppService.Core.Models.FND.IplRelated[] Related { get; set; }
    }
}
