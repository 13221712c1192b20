/*
 * Free-form JObject data, an Excel flag and a UI configuration Guid.
 */
using System;
using Newtonsoft.Json.Linq;

namespace AppService.Core.Models.SSRS
{
    public class ReportControlsDto
    {
        public JObject Data { get; set; }
        public bool IsExcel { get; set; }
        public Guid UIConfigurationId { get; set; }
    }
}
