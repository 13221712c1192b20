/*
 * Payload parameters that add the target form submission ID.
 */
namespace FrameworkBO.Server.InteliChart.Models.Forms
{
    public class SubmittedCondensedFormPdfPayloadParameters : IcCreatePayloadParameters
    {
        public SecureId FormSubmissionId { get; set; }
    }
}
