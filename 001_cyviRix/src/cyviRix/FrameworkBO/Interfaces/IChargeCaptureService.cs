/*
 * Declares fetching the unsubmitted ChargeCapture for one patient and provider pair.
 */
using cyviRix.Prm.BusinessObject;
using System;
using Neo.Core;

namespace cyviRix.FrameworkBO.Interfaces
{
    public interface IChargeCaptureService
    {
        ChargeCapture GetUnsubmittedChargeCapture(ObjectContext oc, Guid patientId, Guid providerId);
        
    }
}
