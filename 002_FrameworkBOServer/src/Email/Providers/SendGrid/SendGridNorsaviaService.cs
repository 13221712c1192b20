/*
 * Carries SendGrid API requests through a Norsavia messaging service rather than calling SendGrid
 * directly. Process first checks a cached email-blocked flag and the configuration's setup state.
 * It then logs the request, sends it synchronously, and fills the caller's response type from the
 * raw reply only when the status code equals the request's expected success code. BuildRequest
 * uses the serialized SendGridMessage, with the Norsavia client id added as a custom argument, or
 * else a raw body, and attaches bearer authorization headers from configuration. A 401 reply marks
 * email as blocked through the blocking service.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using FrameworkBO.Server.Email.Providers.SendGrid.Interfaces;
using FrameworkBO.Server.Email.Providers.SendGrid.Models.Requests;
using FrameworkBO.Server.Email.Providers.SendGrid.Models.Responses;
using FrameworkBO.Server.Email.Interfaces;
using FrameworkBO.Util.EmailService;
using cyviRix.FrameworkBO.Services.Email.Models;
using cyviRix.Framework.Reporting;
using Newtonsoft.Json;
using SendGrid.Helpers.Mail;
using ISendGridNorsaviaResponse = cyviRix.FrameworkBO.Services.Email.Providers.SendGrid.Models.Responses.ISendGridNorsaviaResponse;

namespace FrameworkBO.Server.Email.Providers.SendGrid
{
    public class SendGridNorsaviaService : ISendGridNorsaviaService
    {
        private const string Production = "PROD";
        private const string NorsaviaIdTag = "NorsaviaId";
        private const string SendGridClientKey = "SENDGRID";
        private readonly ISendGridConfigurationService _sendGridConfigurationService;
        private readonly INorsaviaService _norsaviaService;
        private readonly IEmailBlockingService _emailBlockingService;
        /// <summary>
        /// Caches the blocking service's answer for the life of this instance; the first Process
        /// call fills it.
        /// </summary>
        private bool? _isEmailBlocked = null;

        public SendGridNorsaviaService(INorsaviaService norsaviaService,
            ISendGridConfigurationService sendGridConfigurationService,
            IEmailBlockingService emailBlockingService)
        {
            _norsaviaService = norsaviaService;
            _sendGridConfigurationService = sendGridConfigurationService;
            _emailBlockingService = emailBlockingService;
        }

        /// <summary>
        /// Writes each request property as its own log entry, with query parameters grouped under a
        /// child log.
        /// </summary>
        private void AuditSendGridNorsaviaRequestBase(SendGridNorsaviaRequestBase request, WorkflowLog workflowLog = null)
        {
            var workflowLogInternal = WorkflowLog.Create("AuditSendGridNorsaviaRequestBase", workflowLog);
            workflowLogInternal.Add($"Method: {request.Method}", true);
            workflowLogInternal.Add($"Resource: {request.Resource}", true);
            workflowLogInternal.Add($"Body: {request.Body}", true);
            workflowLogInternal.Add($"Async: {request.Async}", true);
            workflowLogInternal.Add($"HttpStatusCode: {request.SuccessHttpStatusCode}", true);

            var queryParamsLog = WorkflowLog.Create("QueryParams", workflowLogInternal);
            if (request.QueryParams != null)
            {
                foreach (var kvp in request.QueryParams)
                {
                    queryParamsLog.Add($"{kvp.Key}:{kvp.Value}", true);
                }
            }
        }

        private void AuditHttpResponseMessage(System.Net.Http.HttpResponseMessage response, WorkflowLog workflowLog = null)
        {
            var workflowLogInternal = WorkflowLog.Create("AuditHttpResponseMessage", workflowLog);
            workflowLogInternal.Add($"Version: {response.Version}", true);
            workflowLogInternal.Add($"StatusCode: {response.StatusCode}", true);
            workflowLogInternal.Add($"ReasonPhrase: {response.ReasonPhrase}", true);
            workflowLogInternal.Add($"IsSuccessStatusCode: {response.IsSuccessStatusCode}", true);
        }

        private bool IsEmailBlocked()
        {
            // Queried only once per instance; after that, every call returns the cached value.
            if (_isEmailBlocked == null) { _isEmailBlocked = _emailBlockingService.IsEmailBlocked(); }

            return _isEmailBlocked.Value;
        }

        public TResponse Process<TResponse>(SendGridNorsaviaRequestBase request, WorkflowLog workflowLog = null)
            where TResponse : ISendGridNorsaviaResponse, new()
        {
            var workflowLogInternal = WorkflowLog.Create("SendgridNorsaviaService", workflowLog);
            // IsSuccess is set true only at the very end; every early return hands back this
            // response without setting it.
            var response = new TResponse();

            // When email is blocked, the method returns before any log entry is written, and
            // ResultMessage is left untouched.
            if (IsEmailBlocked()) { return response; }

            // ResultMessage is updated at each stage, so a failed response shows how far the call
            // got.
            response.Result.ResultMessage = "Pre Verify Setup";
            workflowLogInternal.Add("Pre Verify Setup", true);
            try
            {
                if (!GetIsSetup())
                {
                    response.Result.ResultMessage = "GetIsSetup Call (To Check Transmission Setup) Returned False";
                    workflowLogInternal.Add("GetIsSetup Call (To Check Transmission Setup) Returned False", true);
                    return response;
                }

                response.Result.ResultMessage = "Post Verify Setup (Setup Call Returned True)";
                workflowLogInternal.Add("Post Verify Setup (Setup Call Returned True)", true);

                AuditSendGridNorsaviaRequestBase(request, workflowLogInternal);

                var httpResponseMessage = SendMessage(request);
                AuditHttpResponseMessage(httpResponseMessage, workflowLogInternal);
                // Raw request and response JSON are kept on the response even when the status
                // check below fails.
                response.RequestRaw = JsonConvert.SerializeObject(request);
                response.ResponseRaw = JsonConvert.SerializeObject(httpResponseMessage);

                workflowLogInternal.Add($"httpResponseMessage.StatusCode: {httpResponseMessage.StatusCode}", true);

                // The status must match the request's expected code exactly; for example, a
                // request expecting 202 treats a 200 reply as a failure.
                if (httpResponseMessage.StatusCode != request.SuccessHttpStatusCode)
                {
                    response.Result.ResultMessage = $"Call To Email Provider Returned Non Success.  Expected: {request.SuccessHttpStatusCode} Recieved: {httpResponseMessage.StatusCode}";
                    workflowLogInternal.Add($"Call To Email Provider Returned Non Success.  Expected: {request.SuccessHttpStatusCode} Recieved: {httpResponseMessage.StatusCode}", true);
                    return response;
                }

                Task<string> readTask = httpResponseMessage.Content.ReadAsStringAsync();
                // Blocks on the read, just as SendMessage blocks on the send, so Process stays
                // synchronous.
                readTask.Wait();
                var content = readTask.Result;
                workflowLogInternal.Add($"Content: {content}", true);

                // The response type parses its own content; if parsing throws, the catch returns
                // the response without success.
                response.ProcessRawContent(content);

                response.Result.IsSuccess = true;
                response.Result.ResultMessage = "Success In Email.Process";
                workflowLogInternal.Add("Success In Email.Process", true);
                return response;
            }
            catch (Exception e)
            {
                // Any exception, including one wrapped by Wait, is logged by message only, and the
                // response is returned with the last ResultMessage it reached.
                workflowLogInternal.Add($"Exception: {e.Message}", true);
                return response;
            }
        }

        public bool GetIsSetup()
        {
            return _sendGridConfigurationService.GetIsSetup();
        }

        private System.Net.Http.HttpResponseMessage SendMessage(SendGridNorsaviaRequestBase request)
        {
            // The target URL comes from configuration, and the Norsavia service receives the
            // request rather than SendGrid.
            var url = _sendGridConfigurationService.DralanoVaultSyncUrl;
            var requestDto = BuildRequest(request);
            SendGridNorsaviaServiceLogger.Debug("Call to resource: " + requestDto.Resource + " method: " + requestDto.Method);
            var responseTask = _norsaviaService.SendNorsaviaMessage(requestDto, url, SendGridClientKey, true);
            responseTask.Wait();
            var httpResponseMessage = responseTask.Result;

            // Checked on every reply, before Process compares status codes.
            EvaluateForUnauthorizedManageApiKey(httpResponseMessage);

            return httpResponseMessage;
        }
        
        private void EvaluateForUnauthorizedManageApiKey(System.Net.Http.HttpResponseMessage responseMessage)
        {
            // Only 401 triggers blocking; any other failure affects just this one call.
            if (responseMessage.StatusCode == HttpStatusCode.Unauthorized) { _emailBlockingService.SetEmailBlocked(); }
        }

        private AppService.Core.Models.NotificationService.RequestDto BuildRequest(SendGridNorsaviaRequestBase sendGridNorsaviaRequestDto)
        {
            var norsaviaId = _sendGridConfigurationService.NorsaviaClientId;
            var sendGridMessage = sendGridNorsaviaRequestDto.SendGridMessage;
            // The caller's message object itself gains this custom argument before it is
            // serialized.
            sendGridMessage?.AddCustomArg(NorsaviaIdTag, norsaviaId);
            string body = null;
            // A SendGridMessage takes precedence over Body, and with neither present the body
            // stays null.
            if (sendGridMessage != null)
            {
                body = sendGridMessage.Serialize();
            }
            else if (sendGridNorsaviaRequestDto.Body != null)
            {
                body = sendGridNorsaviaRequestDto.Body;
            }

            // Environment is always sent as PROD and Service as the SENDGRID key.
            return new AppService.Core.Models.NotificationService.RequestDto
            {
                Body = body,
                Async = sendGridNorsaviaRequestDto.Async,
                Service = SendGridClientKey,
                Headers = GenerateHeaders(sendGridNorsaviaRequestDto.Method == "POST"),
                QueryParams = sendGridNorsaviaRequestDto.QueryParams,
                Method = sendGridNorsaviaRequestDto.Method,
                Resource = sendGridNorsaviaRequestDto.Resource,
                Enviroment = Production,
                NorsaviaId = norsaviaId
            };
        }

        private List<KeyValuePair<string, string>> GenerateHeaders(bool includeContentType)
        {
            var apiKey = _sendGridConfigurationService.ApiKey;
            // The configured SendGrid API key is sent as a bearer token.
            var authorizationHeaderValue = $"Bearer {apiKey}";

            List<KeyValuePair<string, string>> headers = new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>("Authorization", authorizationHeaderValue)
            };

            // Only requests whose method is exactly the uppercase "POST" carry a JSON Content-Type
            // header.
            if (includeContentType)
            {
                headers.Add(new KeyValuePair<string, string>("Content-Type", "application/json"));
            }

            return headers;
        }
    }
}
