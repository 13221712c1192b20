/*
 * Request that names the form submission whose condensed PDF is wanted.
 */
namespace FrameworkBO.Server.InteliChart.Models.Forms
{
    public class SubmittedCondensedFormPdfDto : VendorIdBase
    {
        public SecureId FormSubmissionId { get; set; }
    }
}
