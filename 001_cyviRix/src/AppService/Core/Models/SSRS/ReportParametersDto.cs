/*
 * A report definition uid as a string, plus its parameters as an arbitrary JObject.
 */
namespace AppService.Core.Models.SSRS
{
    public class ReportParametersDto
    {
        public Newtonsoft.Json.Linq.JObject Parameters { get; set; }
        public string ReportDefinitionUid { get; set; }
    }
}
