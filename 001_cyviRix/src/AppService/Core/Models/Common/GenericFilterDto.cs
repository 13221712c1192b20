/*
 * One filter as a type name and an id, both strings.
 */
namespace AppService.Core.Models.Common
{
    public class GenericFilterDto
    {
        public string FilterType { get; set; }
        public string Id { get; set; }
    }
}
