/*
 * Appointment type entry: Guid, external ID, a Color string, and a ChargeCancelationProcedure
 * ProcedureDto that may be null.
 */
using System;

namespace AppService.Core.Models.Lists
{
    public class AppointmentTypeDto
    {
        public ProcedureDto ChargeCancelationProcedure { get; set; }
        public string Color { get; set; }
        public string ExternalId { get; set; }
        public Guid Id { get; set; }
    }
}
