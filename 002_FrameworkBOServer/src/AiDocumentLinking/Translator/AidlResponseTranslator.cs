/*
 * Turns the raw reply of the AI completion call into a document summary in two stages. The raw
 * JSON is read as a completion envelope, and the envelope's Result string, itself JSON, is then
 * read as the summary. Empty input at either stage records a failure reason on the context instead
 * of throwing. Malformed JSON reaches the caller as an InvalidOperationException.
 */
using FrameworkBO.Server.AiDocumentLinking.Models;
using FrameworkBO.Server.AiDocumentLinking.Models.PFS;
using Newtonsoft.Json;
using System;

namespace FrameworkBO.Server.AiDocumentLinking.Translator
{
    public static class AidlResponseTranslator
    {
        public static void Translate(AidlDocumentContext documentContext)
        {
            if (string.IsNullOrWhiteSpace(documentContext.RawReturn))
            {
                // Returning here leaves CompletionResponse and Summary unset, so callers must
                // check the failure state rather than rely on a summary.
                documentContext.SetFailureReason("Unable to Translate response, RawReturn is empty", AidlSendResponseResultType.SummaryNotAvailable);
                return;
            }

            documentContext.CompletionResponse = GetCompletionResponse(documentContext.RawReturn);

            if (string.IsNullOrWhiteSpace(documentContext.CompletionResponse.Result))
            {
                documentContext.SetFailureReason("Unable to Translate response, Complete Response Result is empty", AidlSendResponseResultType.SummaryNotAvailable);
                return;
            }
            documentContext.Summary = GetSummary(documentContext.CompletionResponse.Result);
        }

        private static CompletionResponseDto GetCompletionResponse(string json)
        {
            try
            {
                return JsonConvert.DeserializeObject<CompletionResponseDto>(json);
            }
            catch (JsonException jex)
            {
                // Both parsers catch JsonException first so format errors get their own message;
                // any other exception is wrapped with the generic message.
                throw new InvalidOperationException("Error parsing AI Completion Response: Invalid JSON format.", jex.InnerException);
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException("Error parsing AI Completion Response.", ex);
            }
        }


        private static AidlDocumentSummaryDto GetSummary(string json)
        {
            try
            {
                return JsonConvert.DeserializeObject<AidlDocumentSummaryDto>(json);
            }
            catch (JsonException jex)
            {
                throw new InvalidOperationException("Error parsing AI Summary result: Invalid JSON format.", jex.InnerException);
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException("Error parsing AI Summary result.", ex);
            }
        }
    }
}
