using System;
using System.Collections.Generic;
using AppService.Core.Models.Users.Settings;

namespace AppService.Core.Models.FindControl
{
    public class FindDetails
    {
        public List<string> FindSelectedItems { get; set; }
        public string FindTableId { get; set; }
        public Guid FindTablePk { get; set; }
        public AngularHomepageSettingsDto ProductionModeSettings { get; set; }
        public bool TestMode { get; set; }
        public AngularHomepageSettingsDto TestModeSettings { get; set; }
    }
}
