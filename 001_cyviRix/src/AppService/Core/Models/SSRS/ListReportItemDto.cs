/*
 * One report in a list: a Guid id, a title and a user-defined flag.
 */
namespace AppService.Core.Models.SSRS
{
    public class ListReportItemDto
    {
        public System.Guid ReportId { get; set; }
        public string Title { get; set; }
        public bool UserDefined { get; set; }
    }
}
