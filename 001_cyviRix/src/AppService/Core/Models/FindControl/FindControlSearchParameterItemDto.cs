/*
 * One search condition: a column, a value, and a flag that negates the match.
 */
namespace AppService.Core.Models.FindControl
{
    public class FindControlSearchParameterItemDto
    {
        public string ColumnName { get; set; }
        public bool Negate { get; set; }
        public string Value { get; set; }
    }
}
