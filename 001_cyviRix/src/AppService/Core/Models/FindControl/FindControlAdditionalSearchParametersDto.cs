/*
 * Holds extra column search conditions plus a nullable combining type; a null Type stays distinct
 * from the None member.
 */
using System.Collections.Generic;

namespace AppService.Core.Models.FindControl
{
    public class FindControlAdditionalSearchParametersDto
    {
        public List<FindControlSearchParameterItemDto> AdditionalSearchParameters { get; set; }
        public FindControlAdditionalSearchParametersType? Type { get; set; }
    }
}
