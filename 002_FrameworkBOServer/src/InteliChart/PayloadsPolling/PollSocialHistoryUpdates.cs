/*
 * Handles the reply to a social history poll. ProcessSuccessPollResult, an override of the polling
 * base, deserializes the raw response and then either walks its updates one by one or reports the
 * response's error message. Each update gets its own object context and is validated. The outcome
 * is recorded on the payload context as a person update identifier. The update then becomes a
 * message, or it is rejected through the acknowledgment service, and changes are saved in either
 * branch. ArgumentException and JsonException are logged and swallowed.
 */
using cyviRix.FrameworkBO.DravaTo.Models;
using System;
using System.ComponentModel.DataAnnotations;
using FrameworkBO.Server.InteliChart.Extensions;
using FrameworkBO.Server.InteliChart.Infrastructure;
using FrameworkBO.Server.InteliChart.Interfaces;
using FrameworkBO.Server.InteliChart.Messages;
using FrameworkBO.Server.InteliChart.Models;
using FrameworkBO.Server.InteliChart.PatientInteraction;
using cyviRix.Framework.Interfaces;
using cyviRix.FrameworkBO.InteliChart.Models;
using cyviRix.FrameworkBO.InteliChart.Polling;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.ServerLogging.Interfaces;
using cyviRix.FrameworkBO.Util.ServiceUtils;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using Newtonsoft.Json;

namespace FrameworkBO.Server.InteliChart.PayloadsPolling
{
    public class PollSocialHistoryUpdates : InteliChartPollingProcessorBase, IInteliChartPollingProcessor, IServiceInstanceWithInstanceId
    {
        /// <summary>
        /// This context is also passed to the base constructor, and here it opens one object
        /// context per update.
        /// </summary>
        private readonly IAppServerDbContext _dbContextProvider;
        private readonly ISocialHistoryUpdateMessageCreator _socialHistoryUpdateMessageCreator;
        private readonly IInteliChartSocialHistoryPollAcknowledgmentService _inteliChartSocialHistoryPollAcknowledgmentService;

        public PollSocialHistoryUpdates(
            ISocialHistoryUpdateMessageCreator socialHistoryUpdateMessageCreator,
            IAppServerDbContext dbContextProvider,
            IInteliChartSocialHistoryPollAcknowledgmentService inteliChartSocialHistoryPollAcknowledgmentService,
            IInteliChartLogger logger) : base(dbContextProvider, logger)
        {
            _socialHistoryUpdateMessageCreator = socialHistoryUpdateMessageCreator;
            _inteliChartSocialHistoryPollAcknowledgmentService = inteliChartSocialHistoryPollAcknowledgmentService;
            _dbContextProvider = dbContextProvider;
        }

        public override void ProcessSuccessPollResult(PayloadContext payloadContext)
        {
            try
            {
                // If an ArgumentException or JsonException escapes from here or from the loop
                // below, the catch logs it and the remaining updates in the batch are not
                // processed.
                var response = ConvertToDto<PollSocialHistoryUpdatesResponseDto>(payloadContext.RawReturn);

                if (response.Success)
                {
                    // Each update is saved on its own, so an exception part way through leaves the
                    // earlier updates committed.
                    foreach(var update in response.Updates)
                    {
                        ProcessSocialHistoryUpdate(payloadContext, update);
                    }
                }
                else
                {
                    // An unsuccessful response goes to the base error handler with its message,
                    // and no update is touched.
                    PollingErrorInResponse(payloadContext, response.ErrorMessage);
                }
            }
            catch (Exception exception)
            when (exception is ArgumentException || exception is JsonException)
            {
                // Only these two exception types are caught, and any other exception propagates to
                // the caller.
                Logger.Instance().Error("PollSocialHistoryUpdates DeserializeObject Error", exception);
            }
        }

        private void ProcessSocialHistoryUpdate(PayloadContext payloadContext, SocialHistoryUpdateDto socialHistoryUpdateDto)
        {
            // A fresh object context per update keeps one update's pending changes out of another
            // update's save.
            using (var objectContext = _dbContextProvider.GetDefaultObjectContext(TraceLocationService.TraceLocation()))
            {
                var validationResult = _socialHistoryUpdateMessageCreator.Validate(objectContext, socialHistoryUpdateDto);
                // The identifier is recorded whether validation passed or failed.
                payloadContext.AddPayloadUpdateIdentifier(validationResult, PollingDetailsUpdateType.Person);
                var personIdUpdate = validationResult.GetUpdatedId(VendorUpdateIdType.PersonId);

                // Both conditions must hold. A successful validation that yields no person id
                // still goes to rejection, and the validation's result message becomes the reason.
                if (validationResult.IsSuccess && personIdUpdate.HasValue)
                {
                    _socialHistoryUpdateMessageCreator.CreateMessage(objectContext, personIdUpdate.Value, socialHistoryUpdateDto);
                    objectContext.SaveChanges(true, 30);
                }
                else
                {
                    RejectUpdate(objectContext, socialHistoryUpdateDto, validationResult.ResultMessage);
                }
            }
        }

        private void RejectUpdate(
            ObjectContext objectContext,
            SocialHistoryUpdateDto socialHistoryUpdate,
            string rejectReason)
        {
            Logger.Instance().ErrorFormat("InteliChart Received SocialHistoryUpdate Rejected {0}", rejectReason);
            // If VendorPersonId is not a GUID, TryParse leaves personId as Guid.Empty and its
            // return value is ignored, so the rejection still goes ahead with that id.
            Guid.TryParse(socialHistoryUpdate.VendorPersonId, out var personId);

            var icTransactedIdentifierParameters = _inteliChartSocialHistoryPollAcknowledgmentService.CreateIcTransactedIdentifierParameters(personId);

            // The diagnostic details combine the reject reason with the identifier parameters
            // built from the parsed person id.
            var diagnosticDetails = DiagnosticDetailsBuilder
                 .Start()
                 .WithReason(rejectReason)
                 .WithIcTransactedIdentifierParameters(icTransactedIdentifierParameters)
                 .Build();

            _inteliChartSocialHistoryPollAcknowledgmentService.Reject(objectContext, socialHistoryUpdate, diagnosticDetails);
            // The rejection is saved inside the object context that the caller opened and will
            // dispose.
            objectContext.SaveChanges(true, 30);
        }
    }
}
