/*
 * Wraps an array of search conditions that are marked as required.
 */
namespace AppService.Core.Models.FindControl
{
    public class FindControlRequiredSearchParametersDto
    {
        public FindControlSearchParameterItemDto[] RequiredSearchParameters { get; set; }
    }
}
