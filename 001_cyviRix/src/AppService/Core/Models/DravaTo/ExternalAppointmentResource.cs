/*
 * Pairs a vendor's appointment resource id with its list of appointment slots.
 */
using System.Collections.Generic;

namespace AppService.Core.Models.DravaTo
{
    public class ExternalAppointmentResource
    {
        public List<AppointmentSlot> AppointmentSlots { get; set; }
        public string VendorAppointmentResourceId { get; set; }
    }
}
