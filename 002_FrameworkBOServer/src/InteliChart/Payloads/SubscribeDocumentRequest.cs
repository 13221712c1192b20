/*
 * Builds one subscription request for the send-document callback, carrying basic credentials and
 * the callback URL. It follows the same steps as IcDelegateBase but only ever subscribes, and it
 * checks credentials before fetching the URL. Whenever subscription is not required or a value is
 * missing, the send result is returned marked Success with no payload contexts.
 */
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.ServerLogging.Interfaces;
using cyviRix.FrameworkBO.Util.ServiceUtils;
using cyviRix.Prm.BusinessObject;

using FrameworkBO.Server.Interfaces.InteliChart;
using FrameworkBO.Server.InteliChart.Infrastructure;
using FrameworkBO.Server.InteliChart.Models;
using System;
using FrameworkBO.Server.InteliChart.Interfaces;


namespace FrameworkBO.Server.InteliChart.Payloads
{
    public class SubscribeDocumentRequest : PayloadsBase, IInteliChartPayloads, IServiceInstanceWithInstanceId
    {
        private readonly IInteliChartSecurityService _securityService;
        /// <summary>
        /// Endpoint name passed to GetCallbackUrl.
        /// </summary>
        private const string Endpoint = "send-document";
        public SubscribeDocumentRequest(IAppServerDbContext dbContextProvider, IPayloadBaseService payloadBaseService, IInteliChartLogger logger, IInteliChartSecurityService securityService) : base(dbContextProvider, payloadBaseService, logger)
        {
            _securityService = securityService;
            RequiresTransactedIdentifier = false;//this event doesnt need these
        }

        public override InteliChartSendResultDetails CreatePayloads(IcProcessorDto icProcessorDto)
        {
            var srd = new InteliChartSendResultDetails
            {
                SendablePayload = icProcessorDto.SendablePayload,
                SendResult = SendResponseResultType.Success
            };

            using (var objectContext = _dbContextProvider.GetDefaultObjectContext(TraceLocationService.TraceLocation(nameof(CreatePayloads))))
            {
                // Only the subscription check exists here; this class has no unsubscribe path.
                if (!_securityService.RequiresSubscription(objectContext)) { return srd; }

                var (userName, userPassword) = _securityService.GetSentCredentials(objectContext);
                // Either credential being empty stops the request. This case is logged, while a
                // missing callback URL below returns silently.
                if (string.IsNullOrEmpty(userName) || string.IsNullOrEmpty(userPassword))
                {
                    _logger.Instance().Error($"Credentials creation failed");
                    return srd;
                }
                var callbackUrl = _securityService.GetCallbackUrl(objectContext, Endpoint);
                if (string.IsNullOrEmpty(callbackUrl))
                {
                    return srd;
                }
                // Credentials go into an AuthenticationCredentials object here, a different type
                // from the BasicAuthenticationSecurity used by IcDelegateBase.
                var dto = new SubscribeDocumentRequestDto
                {
                    BasicAuthentication = new AuthenticationCredentials
                    {
                        Password = userPassword,
                        Username = userName
                    },
                    CallbackUrl = callbackUrl
                };

                // Keyed by the fixed client system GUID, so every run produces a context with the
                // same MessageObjectId.
                var payloadContext = new PayloadContext(icProcessorDto)
                {
                    MessageObjectId = SystemGuid.IntelichartClientIdUid,
                    DiagnosticMessage = CreateDiagnosticMessage(SystemGuid.IntelichartClientIdUid),
                    Payload = dto,
                };
                srd.PayloadContexts.Add(payloadContext);
            }
            return srd;
        }
        private static string CreateDiagnosticMessage(Guid messageObjectId)
        {
            return $"MessageObjectId({messageObjectId}), SubscribeDocumentRequest";
        }
    }
}
