/*
 * Groups immunization history rows under one vaccine, identified by VaccineId and named by
 * VaccineGroupName.
 */
using System;
using System.Collections.Generic;
using AppService.Core.Models.FND.History;

namespace AppService.Core.Models.Defaults
{
    public class VaccineGroup
    {
        public List<ImmunizationHistoryDto> HistoryRows { get; set; }
        public string VaccineGroupName { get; set; }
        public Guid VaccineId { get; set; }
    }
}
