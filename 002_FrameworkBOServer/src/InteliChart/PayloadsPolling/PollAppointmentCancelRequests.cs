/*
 * Polls for appointment cancel requests and applies each returned message through
 * IAppointmentCancelRequestsUpdate. ProcessSuccessPollResult deserializes the raw poll reply and
 * either feeds each message to ProcessUpdate or reports the reply's error message. Unlike the
 * other pollers here, it logs and then rethrows any exception. ProcessUpdate opens its own object
 * context per message, so each message is saved on its own.
 */
using FrameworkBO.Server.InteliChart.Infrastructure;
using FrameworkBO.Server.InteliChart.Interfaces;
using FrameworkBO.Server.InteliChart.Models;
using FrameworkBO.Server.InteliChart.PatientInteraction;
using System;
using Neo.Core;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.ServerLogging.Interfaces;

namespace FrameworkBO.Server.InteliChart.PayloadsPolling
{
    [ServiceInstance(ServiceID = "FrameworkBO.Server.InteliChart.PayloadsPolling.PollAppointmentCancelRequests", ServiceVersion = "1.0",
        ServiceName = "PollAppointmentCancelRequests", ServiceDescription = "Service to poll AppointmentCancelRequests.")]
    public class PollAppointmentCancelRequests : InteliChartPollingProcessorBase, IInteliChartPollingProcessor
    {
        private readonly IAppointmentCancelRequestsUpdate _appointmentCancelRequestsUpdate;

        public PollAppointmentCancelRequests(IAppServerDbContext dbContextProvider, IInteliChartLogger logger,
            IAppointmentCancelRequestsUpdate appointmentCancelRequestsUpdate)
            : base(dbContextProvider, logger, null)
        {
            // Sets the base class's SendOnce flag for this poller.
            SendOnce = true;
            _appointmentCancelRequestsUpdate = appointmentCancelRequestsUpdate;
        }

        public override void ProcessSuccessPollResult(PayloadContext payloadContext)
        {
            try
            {
                var response = ConvertToDto<PollAppointmentCancelRequestsDto>(payloadContext.RawReturn);

                if (response.Success)
                {
                    // Messages are processed in reply order. An exception in one stops the loop,
                    // so the remaining messages are not handled in this call.
                    foreach (var message in response.Messages)
                    {
                        ProcessUpdate(payloadContext, message);
                    }
                }
                else
                {
                    PollingErrorInResponse(payloadContext, response.ErrorMessage);
                }
            }
            catch (Exception e)
            {
                Logger.Instance().Error($"{InstanceId} ProcessSuccessPollErrorResult Error", e);
                // The exception is passed on to the caller after logging, so the failure is not
                // swallowed here.
                throw;
            }
        }

        public void ProcessUpdate(PayloadContext payloadContext, IcMessageDto message)
        {
            using (var objectContext = DbContextProvider.GetDefaultObjectContext(TraceLocationService.TraceLocation()))
            {
                // Do not process the message Ids, they currently cannot be linked to message contents.
                // To circumvent any possibility of their reuse, the ids received will not be stored on premium portal.
                message.Id.EncryptedValue = null;

                // Update works against this message's own context, and its result decides whether
                // anything is persisted.
                var secureMessageResult = _appointmentCancelRequestsUpdate.Update(objectContext, payloadContext, message);

                // On failure SaveChanges is skipped and the context is disposed at the end of the
                // using block, so this method writes nothing for the message.
                if (secureMessageResult.IsFailure)
                {
                    Logger.Instance().Error($"{InstanceId} Error processing update ${message?.Id?.EncryptedValue}");
                }
                else
                {
                    objectContext.SaveChanges();
                }
            }
        }
    }
}
