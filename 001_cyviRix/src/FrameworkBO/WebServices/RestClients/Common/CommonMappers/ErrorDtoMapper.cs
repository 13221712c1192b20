/*
 * Builds ErrorDto envelopes from a result, from error text, or from an existing envelope. In every
 * overload Error is true exactly when the error text is non-empty, so an empty text marks success.
 */
using FrameworkBO.WebServices.RestClients.Common.CommonDtos;

namespace FrameworkBO.WebServices.RestClients.Common.CommonMappers
{
    public static class ErrorDtoMapper
    {
        /// <summary>
        /// Wraps a result, and with the default empty errorText it counts as a success; for
        /// example, 5.MapToErrorDto() gives Response 5 and Error false.
        /// </summary>
        public static ErrorDto<T> MapToErrorDto<T>(this T obj, string errorText ="")
        {
            ErrorDto<T> errorDto = new ErrorDto<T>
            {
                Response = obj,
                Error = !string.IsNullOrEmpty(errorText),
                ErrorText = errorText
            };

            return errorDto;
        }

        /// <summary>
        /// Reuses the given envelope and clears Response to default(T), so only the error fields
        /// and any ReadableInfo already on it survive.
        /// </summary>
        public static ErrorDto<T> MapToErrorDto<T>(ErrorDto<T> errorDto, string errorText)
        {
            errorDto.Response = default(T);
            errorDto.Error = !string.IsNullOrEmpty(errorText);
            errorDto.ErrorText = errorText;
            return errorDto;
        }

        public static ErrorDto<T> MapToErrorDto<T>(this string errorText)
        {
            ErrorDto<T> errorDto = new ErrorDto<T>
            {
                Response = default(T),
                Error = !string.IsNullOrEmpty(errorText),
                ErrorText = errorText
            };

            return errorDto;
        }

        /// <summary>
        /// ReadableInfo is set first because the two-argument overload it delegates to keeps that
        /// field.
        /// </summary>
        public static ErrorDto<T> MapToErrorDto<T>(string errorText, string readableInfo)
        {
            ErrorDto<T> errorDto = new ErrorDto<T>
            {
                ReadableInfo = readableInfo
            };
            return MapToErrorDto<T>(errorDto, errorText);
        }
    }
}
