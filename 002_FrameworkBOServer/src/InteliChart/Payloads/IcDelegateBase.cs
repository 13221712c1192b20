/*
 * Builds one subscribe or unsubscribe request for a callback endpoint, for subclasses that only
 * set EndPoint and IsSubscribe. CreatePayloads opens an object context and asks
 * CreateSubscribeDelegateEventRequest for the DTO. When a DTO comes back, it wraps it in one
 * PayloadContext keyed by the fixed client system GUID. The security service decides whether a
 * request is needed and supplies the callback URL and credentials. If any piece is missing, no
 * payload is produced.
 */
using cyviRix.FrameworkBO.ServerLogging.Interfaces;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.Util.ServiceUtils;
using Neo.Core;

using FrameworkBO.Server.Interfaces.InteliChart;
using FrameworkBO.Server.InteliChart.Models;
using System;
using FrameworkBO.Server.InteliChart.Infrastructure;
using FrameworkBO.Server.InteliChart.Interfaces;
using cyviRix.Prm.BusinessObject;


namespace FrameworkBO.Server.InteliChart.Payloads
{
    public abstract class IcDelegateBase : PayloadsBase
    {
        private readonly IInteliChartSecurityService _securityService;
        /// <summary>
        /// Path segment handed to the security service when building the callback URL. Subclasses
        /// overwrite the "undefined" default in their constructors, as
        /// SubscribeAppointmentStatusUpdates does.
        /// </summary>
        public string EndPoint { get; protected set; } = "undefined";

        protected IcDelegateBase(IAppServerDbContext dbContextProvider, IPayloadBaseService payloadBaseService, IInteliChartLogger logger, IInteliChartSecurityService securityService) : base(dbContextProvider, payloadBaseService, logger)
        {
            _securityService = securityService;
        }
        /// <summary>
        /// Chooses which security-service check gates the request: RequiresSubscription when true,
        /// RequiresUnsubscription when false.
        /// </summary>
        public bool IsSubscribe { get; set; }
        public SubscribeDelegateEventRequestDto CreateSubscribeDelegateEventRequest(ObjectContext objectContext)
        {
            // Returning null means there is nothing to send. For example, IsSubscribe true with
            // RequiresSubscription false stops here, before any URL or credential lookup.
            if (IsSubscribe && !_securityService.RequiresSubscription(objectContext)) { return null; }

            if (!IsSubscribe && !_securityService.RequiresUnsubscription(objectContext)) { return null; }
            var callbackUrl = _securityService.GetCallbackUrl(objectContext, EndPoint);
            if (string.IsNullOrEmpty(callbackUrl))
            {
                _logger.Instance().ErrorFormat("({0} {1} CallbackUrl not defined.", InstanceId, EndPoint);
                return null;
            }
            // Both user name and password must be non-empty. If either is missing, the request is
            // dropped and an error is logged.
            var (userName, userPassword) = _securityService.GetSentCredentials(objectContext);
            if (string.IsNullOrEmpty(userName) || string.IsNullOrEmpty(userPassword))
            {
                _logger.Instance().ErrorFormat("{0} Credentials creation failed.", InstanceId);
                return null;
            }

            var dto = new SubscribeDelegateEventRequestDto
            {
                BasicAuthentication = new BasicAuthenticationSecurity
                {
                    Password = userPassword,
                    Username = userName
                },
                CallbackUrl = callbackUrl
            };
            return dto;
        }

        #region IInteliChartPayloads Members
        public override InteliChartSendResultDetails CreatePayloads(IcProcessorDto icProcessorDto)
        {
            // Dont track the send.
            var srd = new InteliChartSendResultDetails
            {
                SendablePayload = icProcessorDto.SendablePayload,
                SendResult = SendResponseResultType.Success
            };

            using (var objectContext = _dbContextProvider.GetDefaultObjectContext(TraceLocationService.TraceLocation(nameof(CreatePayloads))))
            {
                var dto = CreateSubscribeDelegateEventRequest(objectContext);
                // When no request is needed or a setup value is missing, the result goes back with
                // no payload contexts but still marked Success.
                if (dto == null)
                    return srd;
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
        #endregion
        
        private string CreateDiagnosticMessage(Guid messageObjectId)
        {
            return $"MessageObjectId({messageObjectId}), {InstanceId}";
        }
    }
}
