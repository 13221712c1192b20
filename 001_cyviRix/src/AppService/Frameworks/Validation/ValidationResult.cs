/*
 * Wraps one error message; ToString returns it, so the result prints as its message.
 */
namespace AppService.Frameworks.Validation
{
    /// <summary>
    /// One validation error.
    /// </summary>
    public class ValidationResult
    {
        public ValidationResult(string errorMessage)
        {
            ErrorMessage = errorMessage;
        }

        public string ErrorMessage { get; set; }

        public override string ToString() => ErrorMessage;
    }
}
