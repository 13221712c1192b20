/*
 * Sorts items into four arrays of categories, duplicates, lapsed and related entries, each typed
 * from the FND namespace.
 */
using AppService.Core.Models.FND;

namespace AppService.Core.Models.IMO.ImoProblem.Results
{
    public class ImoIplCategorizeDto
    {
        public IplCategories[] Categories { get; set; }
        public IplDuplicates[] Duplicates { get; set; }
        public IplLapsed[] Lapsed { get; set; }
        public IplRelated[] Related { get; set; }
    }
}
