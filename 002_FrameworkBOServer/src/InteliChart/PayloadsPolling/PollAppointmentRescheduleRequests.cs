/*
 * Processes a polled batch of appointment reschedule requests. ProcessSuccessPollResult converts
 * the raw response with the base ConvertToDto and passes each message to ProcessUpdate.
 * ProcessUpdate clears the message id, hands the message to the reschedule-request update and
 * saves only when that update does not fail. Any exception is logged and then rethrown, so the
 * poll caller sees the failure.
 */
using System;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.ServerLogging.Interfaces;
using FrameworkBO.Server.InteliChart.Infrastructure;
using FrameworkBO.Server.InteliChart.Interfaces;
using FrameworkBO.Server.InteliChart.Models;
using FrameworkBO.Server.InteliChart.PatientInteraction;

namespace FrameworkBO.Server.InteliChart.PayloadsPolling
{
    public class PollAppointmentRescheduleRequests : InteliChartPollingProcessorBase, IInteliChartPollingProcessor
    {
        private readonly IAppointmentRescheduleRequests _rescheduleRequests;

        public PollAppointmentRescheduleRequests(IAppServerDbContext dbContextProvider,
            IInteliChartLogger logger, IAppointmentRescheduleRequests rescheduleRequests) : base(dbContextProvider, logger, null)
        {
            SendOnce = true;
            _rescheduleRequests = rescheduleRequests;
        }

        public override void ProcessSuccessPollResult(PayloadContext payloadContext)
        {
            try
            {
                var restDtoResult =
                    ConvertToDto<PollAppointmentRescheduleRequestsDto>(payloadContext.RawReturn);
                if (restDtoResult.Success)
                {
                    foreach (var message in restDtoResult.Messages)
                        ProcessUpdate(payloadContext, message);
                }
                else
                {
                    PollingErrorInResponse(payloadContext, restDtoResult.ErrorMessage);
                }
            }
            catch (Exception ex)
            {
                Logger.Instance().Error(InstanceId + " ProcessSuccessPollErrorResult Error", ex);
                // The exception is rethrown after logging, so the remaining messages in the batch
                // are not processed and the caller receives the original exception.
                throw;
            }
        }

        public void ProcessUpdate(PayloadContext payloadContext, IcMessageDto message)
        {
            // One context per message, so a failed update's changes are discarded when the context
            // is disposed rather than saved along with a later message.
            using var objectContext = DbContextProvider.GetDefaultObjectContext(TraceLocationService.TraceLocation());

            // we have no id, this is a new message..
            message.Id.EncryptedValue = null;

            var result = _rescheduleRequests.Update(objectContext, payloadContext, message);

            // On failure the method returns before SaveChanges, so nothing from this message is
            // written.
            if (result.IsFailure)
            {
                Logger.Instance().Error(InstanceId + " Error processing update $" + message?.Id?.EncryptedValue);
                return;
            }

            objectContext.SaveChanges();
        }
    }
}
