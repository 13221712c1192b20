/*
 * Visit status for checkout: the appointment and its status id and name, whether the note can be
 * completed, and whether it is.
 */
using System;

namespace AppService.Core.Models.FND.VisitCheckout
{
    public class FndCheckoutVisitDetailDto
    {
        public string AppointmentStatusName { get; set; }
        public Guid AppointmentStatusUid { get; set; }
        public Guid AppointmentUid { get; set; }
        public bool CanCompleteNote { get; set; }
        public bool IsCompleted { get; set; }
    }
}
