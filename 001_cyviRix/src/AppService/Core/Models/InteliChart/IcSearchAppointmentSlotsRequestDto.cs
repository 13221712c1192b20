/*
 * Slot search criteria: location and resource ID lists, which start empty rather than null, one
 * reason ID, and a string date range.
 */
using System.Collections.Generic;

namespace AppService.Core.Models.InteliChart
{
    public class IcSearchAppointmentSlotsRequestDto
    {
        public List<string> VendorLocationId { get; set; } = new List<string>();
        public List<string> VendorAppointmentResourceId { get; set; } = new List<string>();
        public string VendorAppointmentReasonId { get; set; }
        public string StartDate { get; set; }
        public string EndDate { get; set; }
    }
}
