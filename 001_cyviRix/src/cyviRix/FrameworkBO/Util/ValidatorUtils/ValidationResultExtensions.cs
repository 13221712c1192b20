/*
 * Turns a FluentValidation result into one comma-separated string of its error messages, or into
 * an empty string when the result is valid.
 */
using System.Text;
using FluentValidation.Results;

namespace cyviRix.FrameworkBO.Util.ValidatorUtils
{
    public static class ValidationResultExtensions
    {
        public static string AsErrorMessage(this ValidationResult result)
        {
            if (result.IsValid)
            {
                return string.Empty;
            }

            StringBuilder errorMessage = new StringBuilder();

            foreach (var error in result.Errors)
            {
                // The comma goes before every message except the first, with no space, so errors
                // "A" and "B" give "A,B".
                if (errorMessage.Length > 0)
                {
                    errorMessage.Append(",");
                }
                errorMessage.Append(error.ErrorMessage);
            }

            return errorMessage.ToString();
        }

    }
}
