/*
 * Builds the request payload for a submitted form PDF from JSON parameters. It returns null when
 * the parameters are empty or lack FormSubmissionId.EncryptedValue, and otherwise returns a
 * PayloadContext with no message object that carries the form submission id.
 */
using FrameworkBO.Server.InteliChart.Interfaces;
using FrameworkBO.Server.InteliChart.Models;
using FrameworkBO.Server.InteliChart.Models.Forms;
using FrameworkBO.Server.InteliChart.Payloads;
using cyviRix.FrameworkBO.ServerLogging.Interfaces;
using Newtonsoft.Json;
using System;

namespace FrameworkBO.Server.InteliChart.PatientInteraction
{
    public class SubmittedFormPdf : IcRequestProcessorBase
    {
        public SubmittedFormPdf(IInteliChartWebClient inteliChartWebClient, IInteliChartLogger logger, IIcReviewDateService reviewDateService) : base(inteliChartWebClient, logger, reviewDateService)
        {
        }

        public override PayloadContext CreatePayload(IcProcessorDto icProcessorDto, string parameters)
        {
            if (string.IsNullOrEmpty(parameters))
            {
                return null;
            }

            // Uses the condensed-form parameter type, so this processor expects the same JSON
            // shape as SubmittedCondensedFormPdf. Malformed JSON throws, and JSON "null" leads to
            // a null return.
            var submittedFormPdfPayloadParameters = JsonConvert.DeserializeObject<SubmittedCondensedFormPdfPayloadParameters>(parameters);
            if (submittedFormPdfPayloadParameters?.FormSubmissionId?.EncryptedValue == null)
            {
                return null;
            }

            return new PayloadContext(icProcessorDto)
            {
                MessageObjectId = Guid.Empty,
                DiagnosticMessage = CreateDiagnosticMessage(submittedFormPdfPayloadParameters),
                Payload = new SubmittedCondensedFormPdfDto
                {
                    FormSubmissionId = submittedFormPdfPayloadParameters.FormSubmissionId
                }
            };
        }

        private static string CreateDiagnosticMessage(SubmittedCondensedFormPdfPayloadParameters submittedCondensedFormPdf)
        {
            // An encrypted value "abc" gives "MessageObjectId(abc)".
            return $"MessageObjectId({submittedCondensedFormPdf.FormSubmissionId.EncryptedValue})";
        }
    }
}
