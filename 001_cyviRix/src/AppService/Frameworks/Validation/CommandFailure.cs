namespace AppService.Frameworks.Validation
{
    /// <summary>
    /// A failed command's errors and error code, apart from its value type; converts to a failed CommandResult of any type.
    /// </summary>
    public sealed class CommandFailure
    {
        public CommandFailure(ValidationResults validationResult, int? errorCode)
        {
            ValidationResult = validationResult;
            ErrorCode = errorCode;
        }

        public ValidationResults ValidationResult { get; }

        public int? ErrorCode { get; }
    }
}
