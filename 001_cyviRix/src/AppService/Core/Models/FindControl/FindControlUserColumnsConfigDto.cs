/*
 * Holds the array of per-user column settings.
 */
namespace AppService.Core.Models.FindControl
{
    public class FindControlUserColumnsConfigDto
    {
        public FindControlUserColumnConfigItemDto[] Columns { get; set; }
    }
}
