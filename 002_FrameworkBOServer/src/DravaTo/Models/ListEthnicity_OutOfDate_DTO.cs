/*
 * Data holder for an ethnicity entry: its id, name, ANSI code and external id.
 */
using System;

namespace FrameworkBO.Server.InteliChart.Models
{
    public class ListEthnicity_OutOfDate_DTO
    {
        public Guid EthnicityUid { get; set; }
        public String Name { get; set; }
        public String ANSICode { get; set; }
        public String ExternalID { get; set; }
    }
}
