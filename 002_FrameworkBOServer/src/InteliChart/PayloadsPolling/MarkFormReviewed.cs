/*
 * Turns a JSON parameter string into a payload context for marking a form submission reviewed. It
 * returns null when the input is missing or carries no encrypted submission id. The base class
 * gets the web client, logger and review-date service, while this class only builds the payload
 * and its diagnostic label.
 */
using System;
using cyviRix.FrameworkBO.ServerLogging.Interfaces;
using cyviRix.FrameworkBO.Util.ServiceUtils;
using Newtonsoft.Json;
using FrameworkBO.Server.InteliChart.Interfaces;
using FrameworkBO.Server.InteliChart.Models;
using FrameworkBO.Server.InteliChart.Models.Forms;
using FrameworkBO.Server.InteliChart.Payloads;

namespace FrameworkBO.Server.InteliChart.PayloadsPolling
{
    public class MarkFormReviewed : IcRequestProcessorBase, IInteliChartRequestProcessor, IServiceInstanceWithInstanceId
    {
        public MarkFormReviewed(
            IInteliChartWebClient inteliChartWebClient,
            IInteliChartLogger logger,
            IIcReviewDateService reviewDateService) : base(inteliChartWebClient, logger, reviewDateService)
        {

        }

        public override PayloadContext CreatePayload(IcProcessorDto icProcessorDto, string parameters)
        {
            if (icProcessorDto == null || string.IsNullOrEmpty(parameters))
            {
                return null;
            }

            // Malformed JSON makes Newtonsoft throw here rather than return null.
            MarkFormReviewedDto payload = JsonConvert.DeserializeObject<MarkFormReviewedDto>(parameters);

            // The null-conditional also rejects a missing FormSubmissionId, so
            // CreateDiagnosticMessage can read EncryptedValue without its own check.
            if (payload == null || payload.FormSubmissionId?.EncryptedValue == null)
            {
                return null;
            }

            PayloadContext payloadContext = new PayloadContext(icProcessorDto)
                                            {
                                                MessageObjectId = Guid.Empty,
                                                DiagnosticMessage = CreateDiagnosticMessage(payload),
                                                Payload = payload
                                            };

            return payloadContext;
        }

        private string CreateDiagnosticMessage(MarkFormReviewedDto payloadParameters)
        {
            // For an encrypted value "abc" this yields "MessageObjectId(abc)".
            return $"MessageObjectId({payloadParameters.FormSubmissionId.EncryptedValue})";
        }
    }
}
