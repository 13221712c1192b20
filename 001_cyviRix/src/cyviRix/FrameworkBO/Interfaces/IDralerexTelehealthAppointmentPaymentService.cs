/*
 * Declares what telehealth payment needs: the current user for a client id and patient, a URL for
 * a client id and appointment, and the client id itself. It also covers the patient's balance, an
 * optional copay that can be null, and whether portal payments are enabled.
 */
using AppService.Core.Models.Users;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using System;

namespace cyviRix.FrameworkBO.Interfaces
{
    public interface IDralerexTelehealthAppointmentPaymentService
    {
        CurrentUser GetCurrentUser(string clientId, Guid patientUid);
        string GetUrl(string clientId, Guid appointmentUid);
        string GetClientId(ObjectContext objectContext);
        decimal GetPatientBalance(Appointment appointment);
        decimal? GetPatientCopay(Appointment appointment);
        bool GetPatientPortalPaymentsEnabled(ObjectContext objectContext);
    }
}
