/*
 * Builds the payload context for marking a form submission reviewed, turning a JSON parameter
 * string into a MarkFormReviewedDto. CreatePayload returns null rather than throwing when the
 * processor DTO, the parameters or the encrypted form submission id is missing.
 */
using FrameworkBO.Server.InteliChart.Interfaces;
using FrameworkBO.Server.InteliChart.Models;
using FrameworkBO.Server.InteliChart.Models.Forms;
using FrameworkBO.Server.InteliChart.Payloads;
using cyviRix.FrameworkBO.ServerLogging.Interfaces;
using Newtonsoft.Json;
using System;

namespace FrameworkBO.Server.InteliChart.PayloadsPolling.Forms
{
    public class MarkFormReviewed : IcRequestProcessorBase
    {
        public MarkFormReviewed(IInteliChartWebClient inteliChartWebClient, IInteliChartLogger logger, IIcReviewDateService reviewDateService)
            : base(inteliChartWebClient, logger, reviewDateService)
        {
        }

        public override PayloadContext CreatePayload(IcProcessorDto icProcessorDto, string parameters)
        {
            // Null or empty input yields null instead of an exception, so callers must handle a
            // missing payload.
            if (icProcessorDto is null || string.IsNullOrEmpty(parameters))
            {
                return null;
            }

            var payloadParameters = JsonConvert.DeserializeObject<MarkFormReviewedDto>(parameters);

            // The encrypted id is required here because CreateDiagnosticMessage reads it without a
            // null check.
            if (payloadParameters is null || payloadParameters.FormSubmissionId?.EncryptedValue is null)
            {
                return null;
            }

            // The message object id is left as Guid.Empty, so the submission id appears only in
            // the diagnostic text.
            return new PayloadContext(icProcessorDto)
            {
                MessageObjectId = Guid.Empty,
                DiagnosticMessage = CreateDiagnosticMessage(payloadParameters),
                Payload = payloadParameters
            };
        }

        private string CreateDiagnosticMessage(MarkFormReviewedDto payloadParameters)
        {
            return "MessageObjectId(" + payloadParameters.FormSubmissionId.EncryptedValue + ")";
        }
    }
}
