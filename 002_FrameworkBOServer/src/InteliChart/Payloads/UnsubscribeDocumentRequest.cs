using FrameworkBO.Server.InteliChart.Interfaces;
using FrameworkBO.Server.InteliChart.Models;
using FrameworkBO.Server.Interfaces.InteliChart;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.ServerLogging.Interfaces;
using cyviRix.FrameworkBO.Util.ServiceUtils;
using System;
using System.Linq;
using FrameworkBO.Server.InteliChart.Infrastructure;
using Neo;

namespace FrameworkBO.Server.InteliChart.Payloads
{
    /// <summary>
    /// Unsubscribes from the send-document topic. It builds its own payload instead of using
    /// IcDelegateBase, because it sends stored credentials and the callback URL.
    /// </summary>
    public class UnsubscribeDocumentRequest : PayloadsBase, IInteliChartPayloads, IServiceInstanceWithInstanceId
    {
        private const string Endpoint = "send-document";
        private readonly IInteliChartSecurityService _securityService;
        public UnsubscribeDocumentRequest(
            IAppServerDbContext dbContextProvider,
            IPayloadBaseService payloadBaseService,
            IInteliChartLogger logger,
            IInteliChartSecurityService securityService) :
            base(dbContextProvider, payloadBaseService, logger)
        {
            _securityService = securityService;
            // The message refers to no patient record, so no transacted identifier is tracked.
            RequiresTransactedIdentifier = false;
        }
        public override InteliChartSendResultDetails CreatePayloads(IcProcessorDto icProcessorDto)
        {
            var srd = new InteliChartSendResultDetails()
            {
                SendablePayload = icProcessorDto.SendablePayload,
                SendResult = SendResponseResultType.Success,
            };

            using (var objContext = _dbContextProvider.GetDefaultObjectContext(TraceLocationService.TraceLocation()))
            {
                //Pull Credentials dynamically from IntegrationInformation table
                //if the record does not exist return srd.  this will mean that we have not sent the corresponding subscribe messages neccessitating this unsubscribe message
                if (!_securityService.RequiresUnsubscription(objContext))
                    return srd;
                // Missing credentials are logged and the result returns with no payload. It still
                // reports success, so the run does not fail.
                var (username, password) = _securityService.GetSentCredentials(objContext);
                if (string.IsNullOrEmpty(username) || string.IsNullOrEmpty(password))
                {
                    _logger.Instance().Error("Credentials does not exist");
                    return srd;
                }

                //Pull CallBackURl dynamically from IntegrationInformation table
                //Running the unsubscribe from topic OperationalControlTypeUid endPoint with null or empty callbackurl will always return "TOPIC ENTRY NOT FOUND" but will corectly return "OK" when an update or subscribe has called.
                //So getting the callbackurl is the mitigation   
                var callBackUrl = _securityService.GetCallbackUrl(objContext, Endpoint);

                // The password is put into the payload, so the payload holds a secret wherever it
                // is stored or logged.
                var payload = new UnsubscribeDocumentRequestDto
                {
                    BasicAuthentication = new AuthenticationCredentials { Password = password, Username = username },
                    CallbackUrl = callBackUrl
                };
                // The fixed client id stands in as the message object because there is no patient
                // or record behind this message.
                var payloadContext = new PayloadContext(icProcessorDto)
                {
                    MessageObjectId = cyviRix.Prm.BusinessObject.SystemGuid.IntelichartClientIdUid,
                    DiagnosticMessage = CreateDiagnosticMessage(cyviRix.Prm.BusinessObject.SystemGuid.IntelichartClientIdUid),
                    Payload = payload
                };

                srd.PayloadContexts.Add(payloadContext);
            }


            return srd;
        }
        private static string CreateDiagnosticMessage(Guid messageObjectId) =>
            $"MessageObjectId({messageObjectId}), UnsubscribeDocumentRequest";
    }
}
