/*
 * A report folder entry: an id, a title, a folder name, a user-defined flag and its list of
 * ListReportItemDto children.
 */
using System.Collections.Generic;

namespace AppService.Core.Models.SSRS
{
    public class ListReportDto
    {
        public string Id { get; set; }
        public string ReportFolder { get; set; }
        public List<ListReportItemDto> ReportItems { get; set; }
        public string Title { get; set; }
        public bool UserDefined { get; set; }
    }
}
