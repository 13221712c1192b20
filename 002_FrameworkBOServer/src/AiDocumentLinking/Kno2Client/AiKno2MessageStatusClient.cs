/*
 * Marks a Kno2 message as processed or suspended by building a PUT request description and passing
 * it to the injected message service. Each public method creates a fresh context, attaches the
 * request configuration to it, awaits the send, and returns both the result type and that same
 * context. The two private builders differ only in message name, URL path and payload. The
 * processed request adds isProcessed and processType body parameters plus an Accept header. The
 * suspended request carries neither.
 */
using System.Threading.Tasks;
using FrameworkBO.Server.AiDocumentLinking.Interfaces.Kno2;
using FrameworkBO.Server.AiDocumentLinking.Models;
using FrameworkBO.Server.AiDocumentLinking.Models.Kno2;
using static FrameworkBO.Server.AiDocumentLinking.Models.Kno2.RestRequestConfiguration;

namespace FrameworkBO.Server.AiDocumentLinking.Kno2Client;

public class AiKno2MessageStatusClient : IAiKno2MessageStatusClient
{
    private readonly IAidlKno2MessageService _aidlKno2MessageService;

    public AiKno2MessageStatusClient(IAidlKno2MessageService aidlKno2MessageService)
    {
        _aidlKno2MessageService = aidlKno2MessageService;
    }

    public async Task<(AidlSendResponseResultType, AidlKno2Context)> SetProcessedAsync(string messageId, AidlKno2ConfigDto configDto)
    {
        var context = AidlKno2Context.Create();
        // The request is rebuilt on every call from the message id and the credentials' base URL
        // and AppId, so calls share no state beyond the injected service.
        context.RequestConfiguration = GetRequestConfigurationForProcessed(messageId, configDto);

        var responseResultType = await _aidlKno2MessageService.SendMessageAsync(context, configDto);

        // The context is returned alongside the result so the caller can inspect whatever it holds
        // after the send, including the request configuration it was given.
        return (responseResultType, context);
    }

    public async Task<(AidlSendResponseResultType, AidlKno2Context)> SetSuspendedAsync(string messageId, AidlKno2ConfigDto configDto)
    {
        var context = AidlKno2Context.Create();
        context.RequestConfiguration = GetRequestConfigurationForSuspended(messageId, configDto);

        var responseResultType = await _aidlKno2MessageService.SendMessageAsync(context, configDto);

        return (responseResultType, context);
    }
    
    private RestRequestConfiguration GetRequestConfigurationForProcessed(string messageId, AidlKno2ConfigDto configDto)
    {
        var urlResourceIdentifier = CreateProcessedUrlResourceIdentifierForProcessed(messageId);

        // For example, a messageId of "42" targets api/messages/42/process under the configured
        // base URL.
        var requestConfiguration = new RestRequestConfiguration.Builder()
            .WithMessageName("SetMessageProcessed")
            .WithBaseUrl(configDto.Credentials.BaseUrl)
            .WithUrlResourceIdentifier(urlResourceIdentifier)
            .WithHttpMethod(HttpRequestMethod.PUT)
            .WithRequestHeader("AppId", configDto.Credentials.AppId)
            .WithBodyParameter("isProcessed", "true")
            .WithBodyParameter("processType", "emrexported")
            .WithRequestHeader("Accept", "application/json")
            .Build();

        return requestConfiguration;
    }
    
    private RestRequestConfiguration GetRequestConfigurationForSuspended(string messageId, AidlKno2ConfigDto configDto)
    {
        var urlResourceIdentifier = CreateProcessedUrlResourceIdentifierForSuspended(messageId);

        var requestConfiguration = new RestRequestConfiguration.Builder()
            .WithMessageName("SetMessageSuspended")
            .WithBaseUrl(configDto.Credentials.BaseUrl)
            .WithUrlResourceIdentifier(urlResourceIdentifier)
            .WithHttpMethod(HttpRequestMethod.PUT)
            .WithRequestHeader("AppId", configDto.Credentials.AppId)
            .Build();

        return requestConfiguration;
    }

    private string CreateProcessedUrlResourceIdentifierForProcessed(string messageId)
    {
        return $"api/messages/{messageId}/process";
    }
    
    private string CreateProcessedUrlResourceIdentifierForSuspended(string messageId)
    {
        // For example, a messageId of "42" yields api/messages/42/status/suspended. The id is
        // interpolated as given, without escaping.
        return $"api/messages/{messageId}/status/suspended";
    }
}
