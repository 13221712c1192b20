using System;
using System.Linq;

namespace AppService.Frameworks.Validation
{
    /// <summary>
    /// The outcome of a command: whether it succeeded, and the validation errors (and an optional error code) that made it fail.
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
        /// A caller-defined code for the failure (such as an HTTP status); null when none was given.
        /// </summary>
        public int? ErrorCode { get; protected set; }

        /// <summary>
        /// All error messages, one a line.
        /// </summary>
        public string GetErrorDescription() => string.Join(Environment.NewLine, ValidationResult.Errors.Select(e => e.ErrorMessage));

        /// <summary>
        /// All error messages joined with "; ".
        /// </summary>
        public string GetValidationResultErrorMessages() => string.Join("; ", ValidationResult.Errors.Select(e => e.ErrorMessage));

        public string GetFirstError() => ValidationResult.Errors.FirstOrDefault()?.ErrorMessage;

        /// <summary>
        /// The same outcome, errors and error code, carrying the given value.
        /// </summary>
        public CommandResult<TOut> Convert<TOut>(TOut value) => new CommandResult<TOut>(value, IsSuccess, ValidationResult) { ErrorCode = ErrorCode };

        /// <summary>
        /// On failure, hands out the failure as a result of another type and returns true.
        /// </summary>
        public bool ConvertIfFailure<TOut>(out CommandResult<TOut> failure)
        {
            failure = IsFailure ? Convert<TOut>(default(TOut)) : null;
            return IsFailure;
        }

        /// <summary>
        /// On failure, hands out the failure, which converts to a result of any type, and returns true.
        /// </summary>
        public bool ConvertIfFailure(out CommandFailure failure)
        {
            failure = IsFailure ? new CommandFailure(ValidationResult, ErrorCode) : null;
            return IsFailure;
        }

        /// <summary>
        /// Runs the next step only when this one succeeded; a failure is passed on unchanged.
        /// </summary>
        public CommandResult OnSuccess(Func<CommandResult> next) => IsSuccess ? next() : this;

        public CommandResult OnSuccess(Action next)
        {
            if (IsSuccess)
            {
                next();
            }
            return this;
        }

        public CommandResult<TOut> OnSuccess<TOut>(Func<CommandResult<TOut>> next) => IsSuccess ? next() : Convert<TOut>(default(TOut));

        public CommandResult<TOut> OnSuccess<TOut>(Func<TOut> next) => IsSuccess ? Success(next()) : Convert<TOut>(default(TOut));

        public static CommandResult Success() => new CommandResult(true, null);

        public static CommandResult<T> Success<T>(T data) => new CommandResult<T>(data, true, null);

        public static CommandResult<object> Success(object value) => new CommandResult<object>(value, true, null);

        public static CommandResult<T> Success<T>(T value, ValidationResults validationResults) => new CommandResult<T>(value, true, validationResults);

        public static CommandResult Failure(string message) => new CommandResult(false, ValidationResults.CreateFromError(message));

        public static CommandResult Failure(string errorMessage, int? errorCode) => new CommandResult(false, ValidationResults.CreateFromError(errorMessage)) { ErrorCode = errorCode };

        public static CommandResult Failure(ValidationResults validationResults) => new CommandResult(false, validationResults);

        public static CommandResult Failure(ValidationResults validationResults, string errorMessage) => new CommandResult(false, AddError(validationResults, errorMessage));

        public static CommandResult<T> Failure<T>() => new CommandResult<T>(default(T), false, new ValidationResults());

        public static CommandResult<T> Failure<T>(string errorMessage) => new CommandResult<T>(default(T), false, ValidationResults.CreateFromError(errorMessage));

        public static CommandResult<T> Failure<T>(string errorMessage, int? errorCode) => new CommandResult<T>(default(T), false, ValidationResults.CreateFromError(errorMessage)) { ErrorCode = errorCode };

        public static CommandResult<T> Failure<T>(ValidationResults validationResults) => new CommandResult<T>(default(T), false, validationResults);

        public static CommandResult<T> Failure<T>(IValidationResults validationResults) => new CommandResult<T>(default(T), false, new ValidationResults(validationResults?.Errors));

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
    /// A command result that carries the command's value in Result.
    /// </summary>
    public class CommandResult<T> : CommandResult
    {
        public CommandResult(bool isSuccess, ValidationResults validationResult) : base(isSuccess, validationResult) { }

        public CommandResult(T result, bool isSuccess, ValidationResults validationResult) : base(isSuccess, validationResult)
        {
            Result = result;
        }

        public T Result { get; }

        /// <summary>
        /// On success, the result mapped by the converter; a failure is passed on with its errors.
        /// </summary>
        public CommandResult<TOut> Convert<TOut>(Func<T, TOut> converter) =>
            Convert<TOut>(IsSuccess && converter != null ? converter(Result) : default(TOut));

        public static implicit operator CommandResult<T>(T result) => Success(result);

        public static implicit operator CommandResult<T>(CommandFailure failure) => new CommandResult<T>(default(T), false, failure.ValidationResult) { ErrorCode = failure.ErrorCode };
    }
}
