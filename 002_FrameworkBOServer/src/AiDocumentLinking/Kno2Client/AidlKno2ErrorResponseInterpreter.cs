/*
 * Turns a failed HTTP response into a readable error message plus, where it exists, the raw
 * response body. InterpretError reads the body as UTF-8 and passes any non-empty text to
 * ProcessErrorResponse. ProcessErrorResponse first tries the Error and ErrorDescription fields,
 * then Message with any ModelState entries, and finally falls back to the raw body. Each outcome
 * is logged at error level through LogAndReturn. Read failures and JSON parse failures are turned
 * into messages rather than thrown.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using FrameworkBO.Server.AiDocumentLinking.Models.Kno2;
using cyviRix.FrameworkBO.ServerLogging.Interfaces;
using Newtonsoft.Json;

namespace FrameworkBO.Server.AiDocumentLinking.Kno2Client
{
    public class AidlKno2ErrorResponseInterpreter : IAidlKno2ErrorResponseInterpreter
    {
        private readonly IAiDocumentLinkingLogger _logger;

        public AidlKno2ErrorResponseInterpreter(IAiDocumentLinkingLogger logger)
        {
            _logger = logger;
        }

        /// <summary>
        /// The returned content is null when the response is null, when the body is missing or
        /// empty, and when an exception is caught here. In every other case it holds the raw body
        /// text.
        /// </summary>
        public async Task<(string error, string content)> InterpretError(HttpResponseMessage sendResult, string descriptionText)
        {
            if (sendResult == null)
            {
                return LogAndReturn("HttpResponseMessage is null. Unable to process Message result.");
            }

            try
            {
                string errorResponse = await ConvertResponseContentAsync(sendResult);

                // A body that could not be read comes back from ConvertResponseContentAsync as
                // null, so it is reported here as an empty error response.
                return string.IsNullOrEmpty(errorResponse) ? LogAndReturn($"{descriptionText} Failed HttpStatusCode: {sendResult.StatusCode}, error response body is empty. ")
                      : ProcessErrorResponse(errorResponse, descriptionText, sendResult.StatusCode);
            }
            catch (Exception ex)
            {
                return LogAndReturn($"{descriptionText} Failed HttpStatusCode: {sendResult.StatusCode}, Exception: {ex.Message}");
            }
        }

        private async Task<string> ConvertResponseContentAsync(HttpResponseMessage response)
        {
            if (response.Content == null)
            {
                return null;
            }

            try
            {
                byte[] responseBytes = await response.Content.ReadAsByteArrayAsync();
                return Encoding.UTF8.GetString(responseBytes);
            }
            catch (Exception ex)
            {
                _logger.Instance().Error("Failed to read error response content: " + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Logs the message at error level and returns it unchanged as the error part of the tuple.
        /// </summary>
        private (string error, string content) LogAndReturn(string message, string content = null)
        {
            _logger.Instance().Error(message);
            return (message, content);
        }

        /// <summary>
        /// The branches are tried in priority order, and the first one that matches wins. A
        /// response with both Error and Message set reports only Error and ErrorDescription.
        /// </summary>
        private (string error, string content) ProcessErrorResponse(string errorResponse, string descriptionText, HttpStatusCode statusCode)
        {
            try
            {
                var aidlKno2ErrorResponse = JsonConvert.DeserializeObject<AidlKno2ErrorResponseDto>(errorResponse);

                // Deserializing the JSON literal null gives null without throwing, and this branch
                // reports that case with the raw body.
                if (aidlKno2ErrorResponse == null)
                {
                    return LogAndReturn($"{descriptionText} Failed HttpStatusCode: {statusCode}, and the error response could not be deserialized. Raw response: {errorResponse}", errorResponse);
                }

                if (!string.IsNullOrWhiteSpace(aidlKno2ErrorResponse.Error))
                {
                    string errorMessage = $"{descriptionText} Failed HttpStatusCode: {statusCode}, {aidlKno2ErrorResponse.Error} {aidlKno2ErrorResponse.ErrorDescription}";
                    return LogAndReturn(errorMessage, errorResponse);
                }

                if (!string.IsNullOrWhiteSpace(aidlKno2ErrorResponse.Message))
                {
                    // A null ModelState adds no model-state text, so the conversion is skipped
                    // and the message and raw body are still returned.
                    string modelStateMessage = aidlKno2ErrorResponse.ModelState == null ? string.Empty : ConvertModelStateToString(aidlKno2ErrorResponse);
                    string errorMessage = $"{descriptionText} Failed HttpStatusCode: {statusCode}, {aidlKno2ErrorResponse.Message} {modelStateMessage}";
                    return LogAndReturn(errorMessage, errorResponse);
                }

                return LogAndReturn($"{descriptionText} Failed HttpStatusCode: {statusCode}. Raw response: {errorResponse}", errorResponse);
            }
            catch (JsonException ex)
            {
                return LogAndReturn($"{descriptionText} Failed HttpStatusCode: {statusCode} Unable to deserialize error response: Raw response: {errorResponse} Exception: {ex.Message}", errorResponse);
            }
        }

        public string ConvertModelStateToString(AidlKno2ErrorResponseDto error)
        {
            // Each ModelState key goes on its own line with its values joined by commas. For
            // example, a key Name with the values "required" and "too short" becomes "Name:
            // required, too short".
            return string.Join(Environment.NewLine, error.ModelState.Select(kvp => $"{kvp.Key}: {string.Join(", ", kvp.Value)}"));
        }
    }
}
