/*
 * Declares accept and reject decisions for a medical history update DTO, both taking
 * DiagnosticDetails within an ObjectContext, plus a builder of transacted identifier parameters
 * from a patient Guid.
 */
using Neo.Core;
using System;
using cyviRix.FrameworkBO.DravaTo.Models;
using cyviRix.FrameworkBO.InteliChart.Models;
using cyviRix.Prm.BusinessObject;

namespace cyviRix.FrameworkBO.InteliChart.Polling
{
    public interface IInteliChartMedicalHistoryPollAcknowledgmentService
    {
        void Reject(ObjectContext objectContext, MedicalHistoryUpdateDto medicalHistoryUpdate, DiagnosticDetails diagnosticDetails);

        void Accept(ObjectContext objectContext, MedicalHistoryUpdateDto medicalHistoryUpdate, DiagnosticDetails diagnosticDetails);
        IcTransactedIdentifierParameters CreateIcTransactedIdentifierParameters(Guid patientUid);
    }
}
