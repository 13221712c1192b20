/*
 * Describes a find control's column set, together with the names of its primary key, display and
 * inactive columns.
 */
namespace AppService.Core.Models.FindControl
{
    public class FindControlColumnsConfigDto
    {
        public FindControlColumnConfigItemDto[] Columns { get; set; }
        public string InactiveColumnName { get; set; }
        public string PrimaryDisplayName { get; set; }
        public string PrimaryKey { get; set; }
    }
}
