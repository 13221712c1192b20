/*
 * One appointment status: Guid, external id, color, description, and whether it generates a
 * cancelation fee.
 */
using System;

namespace AppService.Core.Models.Appointments.SubTypes
{
    public class AppointmentStatusDto
    {
        public string Color { get; set; }
        public string Description { get; set; }
        public string ExternalId { get; set; }
        public bool GeneratesChargeCancelationFee { get; set; }
        public Guid Id { get; set; }
    }
}
