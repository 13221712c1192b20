/*
 * Adds FluentValidation rules for string properties that must parse as a Guid. Both rule builders
 * go through one check that differs only in whether Guid.Empty passes.
 */
using System;
using FluentValidation;

namespace cyviRix.FrameworkBO.Util.ValidatorUtils
{
    public static class GuidValidation
    {
        public static IRuleBuilderOptions<T, string> MustBeAGuid<T>(this IRuleBuilder<T, string> ruleBuilder)
        {
            return ruleBuilder.Must(IsValidGuidFormatWithoutEmpty).WithMessage("{PropertyName} must be a Guid.");
        }

        public static IRuleBuilderOptions<T, string> MustBeAGuidOrGuidEmpty<T>(this IRuleBuilder<T, string> ruleBuilder)
        {
            return ruleBuilder.Must(IsValidGuidFormatAllowEmpty).WithMessage("{PropertyName} must be a non-empty Guid.");
        }

        private static bool IsValidGuidFormatWithoutEmpty(string guidString)
        {
            return IsValidGuidFormat(guidString, allowEmptyGuid: false);
        }

        private static bool IsValidGuidFormatAllowEmpty(string guidString)
        {
            return IsValidGuidFormat(guidString, allowEmptyGuid: true);
        }

        private static bool IsValidGuidFormat(string guidString, bool allowEmptyGuid=true)
        {
            // Null, empty and whitespace-only strings fail under both rules, before any parsing is
            // tried.
            if (string.IsNullOrWhiteSpace(guidString))
            {
                return false;
            }
            // For example, "abc" fails here, while any format that Guid.TryParse accepts passes
            // on.
            if (!Guid.TryParse(guidString, out var result))
            {
                return false;
            }
            // Only the rule built by MustBeAGuid reaches this with allowEmptyGuid false, so it
            // alone rejects Guid.Empty.
            if (!allowEmptyGuid && result == Guid.Empty)
            {
                return false;
            }
            return true;
        }
    }
}
