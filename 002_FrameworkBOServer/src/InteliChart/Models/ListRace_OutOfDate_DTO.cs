using System;

namespace FrameworkBO.Server.InteliChart.Models
{
    /// <summary>
    /// Race lookup row not yet sent to the portal.
    /// </summary>
    public class ListRace_OutOfDate_DTO
    {
        public Guid RaceUid { get; set; }
        public string Name { get; set; }
        public string ANSICode { get; set; }
        public string ExternalID { get; set; }
    }
}
