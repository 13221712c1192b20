/*
 * Builds the request payload for a submitted condensed form PDF from JSON parameters. It returns
 * null when the parameters are empty or lack FormSubmissionId.EncryptedValue. Otherwise it returns
 * a PayloadContext with no message object that carries the form submission id.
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
    public class SubmittedCondensedFormPdf : IcRequestProcessorBase
    {
        public SubmittedCondensedFormPdf(IInteliChartWebClient inteliChartWebClient,
            IInteliChartLogger logger, IIcReviewDateService reviewDateService) : base(inteliChartWebClient, logger, reviewDateService)
        {
        }

        public override PayloadContext CreatePayload(IcProcessorDto icProcessorDto, string parameters)
        {
            if (string.IsNullOrEmpty(parameters))
            {
                return null;
            }

            // Newtonsoft throws on malformed JSON. The literal JSON "null" deserializes to null,
            // which the check below turns into a null return.
            var submittedCondensedFormPdfPayloadParameters = JsonConvert.DeserializeObject<SubmittedCondensedFormPdfPayloadParameters>(parameters);
            if (submittedCondensedFormPdfPayloadParameters?.FormSubmissionId?.EncryptedValue == null)
            {
                return null;
            }

            return new PayloadContext(icProcessorDto)
            {
                MessageObjectId = Guid.Empty,
                DiagnosticMessage = CreateDiagnosticMessage(submittedCondensedFormPdfPayloadParameters),
                Payload = new SubmittedCondensedFormPdfDto
                {
                    FormSubmissionId = submittedCondensedFormPdfPayloadParameters.FormSubmissionId
                }
            };
        }

        private string CreateDiagnosticMessage(SubmittedCondensedFormPdfPayloadParameters submittedCondensedFormPdf)
        {
            // An encrypted value "abc" gives "MessageObjectId(abc)".
            return $"MessageObjectId({submittedCondensedFormPdf.FormSubmissionId.EncryptedValue})";
        }
    }
}
