/*
 * Fetches a page of messages. GetMessagesAsync builds a GET request description for the messages
 * resource from the config and hands it, inside a new AidlKno2Context, to the message service. On
 * success it deserializes the context's RawReturn into the response DTO. A non-success result or
 * unparseable JSON gives an empty AidlKno2GetMessagesResponseDto. The context is returned in both
 * cases.
 */
using System;
using AppService.Frameworks.Validation;
using FrameworkBO.Server.AiDocumentLinking.Interfaces.Kno2;
using FrameworkBO.Server.AiDocumentLinking.Models.Kno2;
using cyviRix.FrameworkBO.Interfaces.Util;
using cyviRix.FrameworkBO.ServerLogging.Interfaces;
using Newtonsoft.Json;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using FrameworkBO.Server.AiDocumentLinking.Models;

namespace FrameworkBO.Server.AiDocumentLinking.Kno2Client
{
    public class AidlKno2MessageClient : IAidlKno2MessageClient
    {
        private readonly IAidlKno2MessageService _aidlKno2MessageService;
        private readonly IAiDocumentLinkingLogger _logger;

        public AidlKno2MessageClient(IAidlKno2MessageService aidlKno2MessageService, IAiDocumentLinkingLogger logger)
        {
            _aidlKno2MessageService = aidlKno2MessageService;
            _logger = logger;
        }

        public async Task<(AidlKno2GetMessagesResponseDto, AidlKno2Context)> GetMessagesAsync(AidlKno2ConfigDto configDto)
        {
            AidlKno2Context kn02Context = AidlKno2Context.Create();
            kn02Context.RequestConfiguration = GetRequestConfiguration(configDto);
            AidlSendResponseResultType sendResponse = await _aidlKno2MessageService.SendMessageAsync(kn02Context, configDto);
            // Only AidlSendResponseResultType.Success leads to parsing; any other result skips
            // RawReturn and returns an empty DTO alongside the context.
            return sendResponse == AidlSendResponseResultType.Success ? (GetResponseContent(kn02Context), kn02Context) : (new AidlKno2GetMessagesResponseDto(), kn02Context);
        }

        private RestRequestConfiguration GetRequestConfiguration(AidlKno2ConfigDto configDto)
        {
            var statuses = configDto.ProductParameters.GetMessagesParams?.Statuses;
            var sourceTypes = configDto.ProductParameters.GetMessagesParams?.SourceTypes;
            // PageSize defaults to 10 when GetMessagesParams or its PageSize is null. The
            // null-conditional covers only GetMessagesParams, so ProductParameters itself must be
            // set.
            var pageSize = (configDto.ProductParameters.GetMessagesParams?.PageSize ?? 10).ToString();

            var kno2MessageRequest = new RestRequestConfiguration.Builder()
                                  .WithMessageName("GetMessages")
                                  .WithBaseUrl(configDto.Credentials.BaseUrl)
                                  .WithUrlResourceIdentifier("api/messages")
                                  .WithHttpMethod(RestRequestConfiguration.HttpRequestMethod.GET)
                                  .WithRequestHeader("AppId", configDto.Credentials.AppId)
                                  .WithRequestHeader("Accept", "application/json")
                                  .WithQueryParameter("pageSize", pageSize)
                                  .WithQueryParameter("statuses", statuses)
                                  .WithQueryParameter("sourceTypes", sourceTypes)
                                  .Build();
            return kno2MessageRequest;
        }

        private AidlKno2GetMessagesResponseDto GetResponseContent(AidlKno2Context kn02Context)
        {
            try
            {
                // RawReturn is read from the same context that was passed to SendMessageAsync, so
                // the response text is taken from whatever that call left on it.
                return JsonConvert.DeserializeObject<AidlKno2GetMessagesResponseDto>(kn02Context.RawReturn);
            }
            catch (JsonException ex)
            {
                // Logs the raw body with the exception and returns an empty DTO, so the caller
                // sees a parse failure as an empty result.
                _logger.Instance().Error($"Unable to Deserialize json response from Kno2. {kn02Context.RawReturn}", ex);
                return new AidlKno2GetMessagesResponseDto();
            }
        }      
    }
}
