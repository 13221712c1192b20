using System;
using System.Collections.Generic;

namespace AppService.Core.Models.Defaults
{
    public class VaccineGroup
    {
        public List<AppService.Core.Models.FND.History.ImmunizationHistoryDto> HistoryRows { get; set; }
        public string VaccineGroupName { get; set; }
        public Guid VaccineId { get; set; }
    }
}
