using System;

namespace AppService.Core.Models.SSRS
{
    public class ReportParametersDto
    {
        public Newtonsoft.Json.Linq.JObject Parameters { get; set; }
        public Guid ReportDefinitionUid { get; set; }
    }
}
