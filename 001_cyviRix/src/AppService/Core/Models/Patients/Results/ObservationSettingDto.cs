/*
 * Pairs a Guid MiscUid with a display name for one observation setting.
 */
using System;

namespace AppService.Core.Models.Patients.Results
{
    public class ObservationSettingDto
    {
        public Guid MiscUid { get; set; }
        public string Name { get; set; }
    }
}
