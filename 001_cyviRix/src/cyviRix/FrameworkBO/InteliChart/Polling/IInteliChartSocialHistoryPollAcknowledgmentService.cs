/*
 * Declares accept and reject decisions for a social history update DTO, both taking
 * DiagnosticDetails within an ObjectContext, plus a builder of transacted identifier parameters
 * from a foreign object Guid.
 */
using Neo.Core;
using System;
using cyviRix.FrameworkBO.DravaTo.Models;
using cyviRix.FrameworkBO.InteliChart.Models;
using cyviRix.Prm.BusinessObject;

namespace cyviRix.FrameworkBO.InteliChart.Polling
{
    public interface IInteliChartSocialHistoryPollAcknowledgmentService
    {
        void Reject(ObjectContext objectContext, SocialHistoryUpdateDto socialHistoryUpdate, DiagnosticDetails diagnosticDetails);

        void Accept(ObjectContext objectContext, SocialHistoryUpdateDto socialHistoryUpdate, DiagnosticDetails diagnosticDetails);
        IcTransactedIdentifierParameters CreateIcTransactedIdentifierParameters(Guid foreignObjectUid);
    }
}
