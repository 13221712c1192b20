/*
 * One user column setting; Hidden is nullable, so an unset value differs from false.
 */
namespace AppService.Core.Models.FindControl
{
    public class FindControlUserColumnConfigItemDto
    {
        public string ColumnName { get; set; }
        public bool? Hidden { get; set; }
    }
}
