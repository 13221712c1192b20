/*
 * Groups the procedures of one encounter into a single payload.
 */
using System.Collections.Generic;

namespace FrameworkBO.Server.InteliChart.Models
{
    public class SaveEncounterProceduresDto : VendorIdBase
    {
        public string VendorEncounterId;
        /// <summary>
        /// Initialized empty, so a payload with no procedures sends an empty list.
        /// </summary>
        public IList<EncounterProcedureDto> Procedures = new List<EncounterProcedureDto>();
    }
}
