/*
 * Holds the sequence of term results returned by a search.
 */
using System.Collections.Generic;

namespace AppService.Core.Models.IMO.ImoProblem.Results
{
    public class ImoSearchResultDto
    {
        public IEnumerable<ImoTermDto> Results { get; set; }
    }
}
