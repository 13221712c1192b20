/*
 * Declares a single operation that processes an HIEPatientDto, given an appointment status Uid.
 */
using System;
using AppService.Core.Models.IntegrationPartners;
using Neo.Core;

namespace cyviRix.FrameworkBO.AppointmentQueue
{
    public interface IPartnerHIEProcessorNonUi
    {
        void Process(ObjectContext context, HIEPatientDto options, Guid appointmentStatusUid);
    }
}
