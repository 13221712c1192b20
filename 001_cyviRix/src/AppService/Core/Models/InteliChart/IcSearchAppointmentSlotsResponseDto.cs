/*
 * Slot search result: external appointment resources, an IsDateRangeChanged flag with string
 * StartDate and EndDate, messages and a Success flag. Both lists start empty rather than null.
 */
using System.Collections.Generic;
using AppService.Core.Models.DravaTo;

namespace AppService.Core.Models.InteliChart
{
    public class IcSearchAppointmentSlotsResponseDto
    {
        public List<ExternalAppointmentResource> ExternalAppointmentResources { get; set; } = new List<ExternalAppointmentResource>();
        public bool IsDateRangeChanged { get; set; }
        public string StartDate { get; set; }
        public string EndDate { get; set; }
        public List<string> Messages { get; set; } = new List<string>();
        public bool Success { get; set; }
    }
}
