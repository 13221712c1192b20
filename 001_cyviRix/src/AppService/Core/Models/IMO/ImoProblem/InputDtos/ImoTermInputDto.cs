/*
 * Term search input: the query text and an untyped filter expression.
 */
namespace AppService.Core.Models.IMO.ImoProblem.InputDtos
{
    public class ImoTermInputDto
    {
        public object FilterByExpression { get; set; }
        public string SearchQuery { get; set; }
    }
}
