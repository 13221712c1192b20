/*
 * One history entry of a UI configuration, tied to it by UIConfigurationId and grouped by
 * GroupingId; its settings arrive as a parsed JSON object rather than a string.
 */
using System;

namespace AppService.Core.Models.Configuration
{
    public class UIConfigurationHistoryDto
    {
        public Newtonsoft.Json.Linq.JObject Data { get; set; }
        public Guid? DataTypeId { get; set; }
        public string ExternalID { get; set; }
        public Guid GroupingId { get; set; }
        public bool Inactive { get; set; }
        public bool IsPublished { get; set; }
        public string Name { get; set; }
        public string Notes { get; set; }
        public Guid Pk { get; set; }
        public Guid UIConfigurationId { get; set; }
    }
}
