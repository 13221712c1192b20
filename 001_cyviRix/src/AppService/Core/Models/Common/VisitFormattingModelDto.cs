/*
 * Identifies a visit formatting model by a string id only.
 */
namespace AppService.Core.Models.Common
{
    public class VisitFormattingModelDto
    {
        public string Id { get; set; }
    }
}
