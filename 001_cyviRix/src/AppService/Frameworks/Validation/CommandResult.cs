using System;
using System.Collections.Generic;
using System.Linq;

namespace AppService.Frameworks.Validation
{
    /// <summary>
    /// The outcome of a command: whether it succeeded, and the validation errors that made it fail.
    /// </summary>
    public class CommandResult
    {
        public CommandResult(bool isSuccess, ValidationResults validationResult)
        {
            IsSuccess = isSuccess;
            ValidationResult = validationResult ?? new ValidationResults();
        }

        public bool IsSuccess { get; }

        public bool IsFailure => !IsSuccess;

        public ValidationResults ValidationResult { get; }

        /// <summary>
        /// All error messages, one a line.
        /// </summary>
        public string GetErrorDescription() => string.Join(Environment.NewLine, ValidationResult.Errors.Select(e => e.ErrorMessage));

        public string GetFirstError() => ValidationResult.Errors.FirstOrDefault()?.ErrorMessage;

        public static CommandResult Success() => new CommandResult(true, null);

        public static CommandResult<T> Success<T>(T value) => new CommandResult<T>(value, true, null);

        public static CommandResult<T> Success<T>(T value, ValidationResults validationResults) => new CommandResult<T>(value, true, validationResults);

        public static CommandResult Failure(string errorMessage) => new CommandResult(false, ValidationResults.CreateFromError(errorMessage));

        public static CommandResult Failure(ValidationResults validationResults) => new CommandResult(false, validationResults);

        public static CommandResult Failure(ValidationResults validationResults, string errorMessage) => new CommandResult(false, AddError(validationResults, errorMessage));

        public static CommandResult<T> Failure<T>(string errorMessage) => new CommandResult<T>(default(T), false, ValidationResults.CreateFromError(errorMessage));

        public static CommandResult<T> Failure<T>(ValidationResults validationResults) => new CommandResult<T>(default(T), false, validationResults);

        public static CommandResult<T> Failure<T>(ValidationResults validationResults, string errorMessage) => new CommandResult<T>(default(T), false, AddError(validationResults, errorMessage));

        public static CommandResult<T> Failure<T>(T value, ValidationResults validationResults, string errorMessage) => new CommandResult<T>(value, false, AddError(validationResults, errorMessage));

        private static ValidationResults AddError(ValidationResults validationResults, string errorMessage)
        {
            var results = new ValidationResults(validationResults?.Errors);
            if (!string.IsNullOrEmpty(errorMessage))
            {
                results.Add(new ValidationResult(errorMessage));
            }
            return results;
        }
    }

    /// <summary>
    /// A command result that carries the command's value.
    /// </summary>
    public class CommandResult<T> : CommandResult
    {
        public CommandResult(bool isSuccess, ValidationResults validationResult) : base(isSuccess, validationResult) { }

        public CommandResult(T value, bool isSuccess, ValidationResults validationResult) : base(isSuccess, validationResult)
        {
            Value = value;
        }

        public T Value { get; }
    }
}
