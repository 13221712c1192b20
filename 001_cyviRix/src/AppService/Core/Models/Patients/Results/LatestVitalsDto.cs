/*
 * A flat list with one latest value per vital. Each VitalValueDto names its item, control type,
 * display order, formatted text and in-range flag. ObservationDate and ObservationValueId are
 * nullable, so an entry may have no date or no value id.
 */
using System;
using System.Collections.Generic;

namespace AppService.Core.Models.Patients.Results
{
    public class LatestVitalsDto
    {
        public class VitalValueDto
        {
            public Guid ControlTypeUid { get; set; }
            public int DisplayOrder { get; set; }
            public string FormattedDescription { get; set; }
            public bool IsInRange { get; set; }
            public DateTime? ObservationDate { get; set; }
            public Guid ObservationItemId { get; set; }
            public string ObservationItemName { get; set; }
            public Guid? ObservationValueId { get; set; }
        }

        public List<AppService.Core.Models.Patients.Results.LatestVitalsDto.VitalValueDto> VitalValues { get; set; }
    }
}
