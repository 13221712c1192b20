/*
 * Three boolean client feature switches, all false unless set.
 */
namespace AppService.Core.Models.Site
{
    public class ClientProductParametersDto
    {
        public bool EnableAngularListEditor { get; set; }
        public bool EnableAngularReports { get; set; }
        public bool EnableBoldReportsDebug { get; set; }
    }
}
