/*
 * Finds the open charge capture for one patient and provider pair by matching PatientUid,
 * ProviderUid and an IsOpen flag of 1. Its diagnosis, procedure and patient relations are loaded
 * in the same fetch.
 */
using System;

using Neo.Core.Qualifiers;
using cyviRix.Prm.BusinessObject;
using cyviRix.FrameworkBO.Interfaces;
using Neo.Core;

namespace cyviRix.FrameworkBO.Services
{
    public class ChargeCaptureService: IChargeCaptureService
    {
        public ChargeCapture GetUnsubmittedChargeCapture(ObjectContext oc, Guid patientId, Guid providerId) {
            var condition = new DynamicQualifier();
            condition.AppendCondition("PatientUid", patientId);
            condition.AppendCondition("ProviderUid", providerId);
            condition.AppendCondition("IsOpen", 1);

            // FetchLimit 1 caps the result at a single record, and no sort order is set.
            var spec = new FetchSpecification<ChargeCapture>(oc) {
                Qualifier = condition.Qualifer,
                FetchLimit = 1,
                Spans = new string[] { "ChargeCaptureDiagnosisChargeCapture", "ChargeCaptureProcedureChargeCapture", "Patient" }
            };
            
            return spec.GetObject();
        }
    }
}
