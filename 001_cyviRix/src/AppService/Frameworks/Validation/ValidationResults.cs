/*
 * Collects validation errors in a list; IsValid is true only while that list is empty.
 */
using System.Collections.Generic;
using System.Linq;

namespace AppService.Frameworks.Validation
{
    /// <summary>
    /// The errors found by a validation; valid when it holds none.
    /// </summary>
    public class ValidationResults : IValidationResults
    {
        public ValidationResults()
        {
            Errors = new List<ValidationResult>();
        }

        public ValidationResults(IEnumerable<ValidationResult> errors)
        {
            // ToList copies the input, so later changes to the source do not reach this list; null
            // gives an empty list.
            Errors = errors == null ? new List<ValidationResult>() : errors.ToList();
        }

        public List<ValidationResult> Errors { get; }

        public bool IsValid => Errors.Count == 0;

        public void Add(ValidationResult error) => Errors.Add(error);

        /// <summary>
        /// Builds results holding exactly one error, so IsValid is false.
        /// </summary>
        public static ValidationResults CreateFromError(string errorMessage) => new ValidationResults(new[] { new ValidationResult(errorMessage) });
    }
}
