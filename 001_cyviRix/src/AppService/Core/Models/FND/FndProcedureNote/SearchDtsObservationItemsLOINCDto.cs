/*
 * Pairs an observation item id with a LOINC group id kept as text.
 */
using System;

namespace AppService.Core.Models.FND.FndProcedureNote
{
    public class SearchDtsObservationItemsLOINCDto
    {
        public string LOINCGroupId { get; set; }
        public Guid ObservationItemUid { get; set; }
    }
}
