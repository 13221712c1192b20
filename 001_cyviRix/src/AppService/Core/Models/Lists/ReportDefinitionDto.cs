/*
 * Report entry: name, ReportId, ReportRdlId, Definition text and a UserDefined flag.
 */
namespace AppService.Core.Models.Lists
{
    public class ReportDefinitionDto
    {
        public string Definition { get; set; }
        public string Name { get; set; }
        public string ReportId { get; set; }
        public string ReportRdlId { get; set; }
        public bool UserDefined { get; set; }
    }
}
