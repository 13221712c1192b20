/*
 * Describes one intake event for a vendor person and appointment at a practice and location, with
 * its time and event type. It can be used as an IIcPatientIntakeUpdateDto.
 */
using System;

using cyviRix.FrameworkBO.InteliChart.Models;

namespace FrameworkBO.Server.InteliChart.Models
{
    public class IcPollIntakeEventDto : IIcPatientIntakeUpdateDto
    {
         public SecureId Id { get; set; }
         public string VendorPersonId { get; set; }
         public string VendorAppointmentId { get; set; }
         public string VendorPracticeId { get; set; }
         public string VendorLocationId { get; set; }
         public DateTime OccurredOn { get; set; }
         public IcAppointmentIntakeEventType IntakeEventTypeId { get; set; }
    }
}
