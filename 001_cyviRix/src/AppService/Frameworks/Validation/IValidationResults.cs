using System.Collections.Generic;

namespace AppService.Frameworks.Validation
{
    /// <summary>
    /// The errors found by a validation.
    /// </summary>
    public interface IValidationResults
    {
        List<ValidationResult> Errors { get; }

        bool IsValid { get; }
    }
}
