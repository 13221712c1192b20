/*
 * Plain data shapes for an error reply: one envelope holding summary fields and an array of typed
 * error entries.
 */
namespace FrameworkBO.Server.AiDocumentLinking.Models
{
    public class AIdlErrorResponseDto
    {
        public string Type { get; set; }
        public string RandomId { get; set; }
        public ErrorResponseList[] ErrorResponseList { get; set; }
        public string FirstErrorMessage { get; set; }
        public bool HasError { get; set; }
    }

    /// <summary>
    /// One error entry, holding an error type and its text.
    /// </summary>
    public class ErrorResponseList
    {
        public string ErrorType { get; set; }
        public string ErrorText { get; set; }
    }
}
