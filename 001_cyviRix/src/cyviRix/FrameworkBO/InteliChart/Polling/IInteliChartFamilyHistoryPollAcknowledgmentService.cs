/*
 * Declares accept and reject decisions for a family history update DTO, both taking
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
    public interface IInteliChartFamilyHistoryPollAcknowledgmentService
    {
        void Reject(ObjectContext objectContext, FamilyHistoryUpdateDto familyHistoryUpdate, DiagnosticDetails diagnosticDetails);

        void Accept(ObjectContext objectContext, FamilyHistoryUpdateDto familyHistoryUpdate, DiagnosticDetails diagnosticDetails);
        IcTransactedIdentifierParameters CreateIcTransactedIdentifierParameters(Guid patientUid);
    }
}
