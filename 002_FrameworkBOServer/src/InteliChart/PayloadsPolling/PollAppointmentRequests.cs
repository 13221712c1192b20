/*
 * Polls for patient appointment requests and turns each one into a portal secure message of the
 * appointment subtype. ProcessSuccessPollResult deserializes the reply. On success it runs every
 * request through ProcessUpdate against one shared object context; on failure it reports the
 * reply's error message. ProcessUpdate converts the request to an IcMessageDto, creates the
 * message, and then saves or rejects the context's pending changes depending on the outcome.
 * Exceptions are logged and not rethrown.
 */
using FrameworkBO.Server.InteliChart.Infrastructure;
using FrameworkBO.Server.InteliChart.Interfaces;
using FrameworkBO.Server.InteliChart.Messages;
using FrameworkBO.Server.InteliChart.Models;
using FrameworkBO.Server.InteliChart.PatientInteraction.Appointments;
using Neo.Core;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.ServerLogging.Interfaces;
using cyviRix.Prm.BusinessObject;
using System;
using System.Text;
using Neo.Extensions;

namespace FrameworkBO.Server.InteliChart.PayloadsPolling
{
    [ServiceInstance(ServiceID = "FrameworkBO.Server.InteliChart.PayloadsPolling.PollAppointmentRequests", ServiceVersion = "1.0", 
        ServiceName = "PollAppointmentRequests", ServiceDescription = "Service to poll appointment requests.")]
    public class PollAppointmentRequests : InteliChartPollingProcessorBase, IInteliChartPollingProcessor
    {
        private readonly IIcAppointmentRequestToMessageConverter _appointmentRequestToMessageConverter;
        private readonly IIcSecureMessageService _icSecureMessageService;

        public PollAppointmentRequests(IAppServerDbContext dbContextProvider, IIcAppointmentRequestToMessageConverter appointmentRequestToMessageConverter, IIcSecureMessageService icSecureMessageService, IInteliChartLogger logger) : base(dbContextProvider, logger, null)
        {
            _appointmentRequestToMessageConverter = appointmentRequestToMessageConverter;
            _icSecureMessageService = icSecureMessageService;
        }

        public override void ProcessSuccessPollResult(PayloadContext payloadContext)
        {
            try
            {
                var response = ConvertToDto<PollAppointmentRequestsResponseDto>(payloadContext.RawReturn);

                if (response.Success)
                {
                    // One context is shared by every request in the response. SaveChanges runs per
                    // request, and a failed request's pending changes are dropped so the next
                    // save does not write them.
                    using (var objectContext = DbContextProvider.GetDefaultObjectContext(TraceLocationService.TraceLocation()))
                    {
                        // An exception from any request leaves the loop, disposes the shared
                        // context and is caught below, so later requests in the same reply are
                        // skipped.
                        foreach (var appointmentRequest in response.Appointments)
                        {
                            ProcessUpdate(objectContext, payloadContext, appointmentRequest);
                        }
                    }
                }
                else
                {
                    PollingErrorInResponse(payloadContext, response.ErrorMessage);
                }
            }
            catch (Exception e)
            {
                // The exception is only logged; the poller returns normally afterwards.
                Logger.Instance().Error($"{InstanceId} ProcessSuccessPollErrorResult Error", e);
            }
        }

        /// <summary>
        /// Requires an open context from the caller. Changes made by the converter and the message
        /// service stay pending until this method saves or rejects them.
        /// </summary>
        public void ProcessUpdate(ObjectContext objectContext, PayloadContext payloadContext, AppointmentRequestDto appointmentRequest)
        {
            var message = _appointmentRequestToMessageConverter.Convert(objectContext, payloadContext, appointmentRequest);
            // The converted message is filed under PremiumPortalAppointmentMessageSubType.
            var secureMessageResult = _icSecureMessageService.CreateDralanoMessage(objectContext, message,
                SystemGuid.PremiumPortalAppointmentMessageSubType, payloadContext);

            if (secureMessageResult.Success)
            {
                // Because saving happens per request, requests that succeeded earlier stay
                // persisted even if a later one fails.
                objectContext.SaveChanges();
            }
            else
            {
                objectContext.RejectChanges();
                Logger.Instance().Error($"{InstanceId} Error processing update ${appointmentRequest?.VendorId?.EncryptedValue}");
            }
        }
    }
}
