/*
 * Returns only the SecureId of a form submission.
 */
namespace FrameworkBO.Server.InteliChart.Models.Forms
{
    public class FormSubmissionResponseDto
    {
        public SecureId Id { get; set; }
    }
}
