/*
 * Marks or unmarks a submission as reviewed by one vendor user.
 */
namespace FrameworkBO.Server.InteliChart.Models.Forms
{
    public class MarkFormReviewedDto : VendorIdBase
    {
        public SecureId FormSubmissionId;
        public string VendorUserId;
        public bool IsReviewed;
    }
}
