/*
 * Result of a condensed PDF request: the bytes, a success flag and an error message.
 */
namespace FrameworkBO.Server.InteliChart.Models.Forms
{
    public class SubmittedCondensedFormPdfResultDto
    {
        public byte[] PdfData { get; set; }
        public bool Success { get; set; }
        public string ErrorMessage { get; set; }
    }
}
