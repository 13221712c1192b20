/*
 * Processes a polled batch of document requests. ProcessSuccessPollResult converts the raw
 * response with the base ConvertToDto and passes each message to ProcessUpdate, or reports the
 * response's error when Success is false. Each message is updated in its own object context and
 * saved only when the document-request update does not fail.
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
    public class PollDocumentRequests : InteliChartPollingProcessorBase, IInteliChartPollingProcessor
    {
        private readonly IDocumentRequestsUpdate _documentRequestUpdate;

        public PollDocumentRequests(IAppServerDbContext dbContextProvider,
            IInteliChartLogger logger, IDocumentRequestsUpdate documentRequestUpdate) : base(dbContextProvider, logger,
            null)
        {
            SendOnce = true;
            _documentRequestUpdate = documentRequestUpdate;
        }

        public override void ProcessSuccessPollResult(PayloadContext payloadContext)
        {
            try
            {
                var restDtoResult =
                    ConvertToDto<PollDocumentRequestsDto>(payloadContext.RawReturn);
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
                // Every exception type is caught here and only logged, not rethrown. One failing
                // message stops the rest of the batch without failing the poll.
                Logger.Instance().Error(InstanceId + " ProcessSuccessPollErrorResult Error", ex);
            }
        }

        public void ProcessUpdate(PayloadContext payloadContext, IcMessageDto message)
        {
            using var objectContext = DbContextProvider.GetDefaultObjectContext(TraceLocationService.TraceLocation());

            // The message id is passed through as received, unlike the reschedule poller, which
            // clears it first.
            var result = _documentRequestUpdate.Update(objectContext, payloadContext, message);

            if (result.IsFailure)
            {
                Logger.Instance().Error(InstanceId + " Error processing update $" + message?.Id?.EncryptedValue);
                return;
            }

            objectContext.SaveChanges();
        }
    }
}
