/*
 * Turns a polled response of family history updates into messages for matched persons, and records
 * a rejection for any update that fails validation. ProcessSuccessPollResult deserializes the raw
 * return, hands a vendor-reported failure to the base class, and otherwise processes the updates
 * one at a time. Each update is validated in its own object context and its outcome is added to
 * the payload context. It then either becomes a saved message or is logged and rejected through
 * the acknowledgment service, with that context saved as well.
 */
using cyviRix.FrameworkBO.DravaTo.Models;
using System;
using FrameworkBO.Server.InteliChart.Extensions;
using FrameworkBO.Server.InteliChart.Infrastructure;
using FrameworkBO.Server.InteliChart.Interfaces;
using FrameworkBO.Server.InteliChart.Models;
using FrameworkBO.Server.InteliChart.PatientInteraction;
using cyviRix.Framework;
using cyviRix.Framework.Interfaces;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.InteliChart.Models;
using cyviRix.FrameworkBO.InteliChart.Polling;
using cyviRix.FrameworkBO.ServerLogging.Interfaces;
using Neo.Core;
using Newtonsoft.Json;

namespace FrameworkBO.Server.InteliChart.PayloadsPolling
{
    public class PollFamilyHistoryUpdates : InteliChartPollingProcessorBase, IInteliChartPollingProcessor
    {
        private readonly IFamilyHistoryUpdateMessageCreator _familyHistoryUpdateMessageCreator;
        private readonly IAppServerDbContext _dbContextProvider;
        private readonly IInteliChartFamilyHistoryPollAcknowledgmentService _inteliChartFamilyHistoryPollAcknowledgmentService;

        public PollFamilyHistoryUpdates(IFamilyHistoryUpdateMessageCreator familyHistoryUpdateMessageCreator,
            IAppServerDbContext dbContextProvider, IInteliChartFamilyHistoryPollAcknowledgmentService inteliChartFamilyHistoryPollAcknowledgmentService,
            IInteliChartLogger logger
        ) : base(dbContextProvider, logger)
        {
            _familyHistoryUpdateMessageCreator = familyHistoryUpdateMessageCreator;
            _inteliChartFamilyHistoryPollAcknowledgmentService = inteliChartFamilyHistoryPollAcknowledgmentService;
            _dbContextProvider = dbContextProvider;
        }

        /// <summary>
        /// Only ArgumentException and JsonException are caught and logged. Since the try surrounds
        /// the loop, such an exception from one update ends processing of the rest of the response.
        /// </summary>
        public override void ProcessSuccessPollResult(PayloadContext payloadContext)
        {
            try
            {
                var pollingResponse = ConvertToDto<PollFamilyHistoryUpdatesResponseDto>(payloadContext.RawReturn);
                // An unsuccessful response is reported through the base class and its updates are
                // ignored.
                if (!pollingResponse.Success)
                {
                    PollingErrorInResponse(payloadContext, pollingResponse.ErrorMessage);
                    return;
                }

                foreach (var demographicsUpdate in pollingResponse.Updates) ProcessDemographicsUpdate(payloadContext, demographicsUpdate);
            }
            catch (Exception exception) when (exception is ArgumentException or JsonException)
            {
                Logger.Instance().Error("PollFamilyHxUpdatesResponse DeserializeObject Error", exception);
            }
        }

        private void ProcessDemographicsUpdate(PayloadContext payloadContext, FamilyHistoryUpdateDto familyHistoryUpdate)
        {
            // Each update has its own context, so its SaveChanges commits nothing belonging to
            // another update.
            using var objContext = _dbContextProvider.GetDefaultObjectContext(TraceLocationService.TraceLocation());
            //Peform Validation to make sure we can Locate and Process this update
            var validationResult = _familyHistoryUpdateMessageCreator.Validate(objContext, familyHistoryUpdate);

            // Called for every update before the branch below, so failures are tracked on the
            // payload as well as successes.
            payloadContext.AddPayloadUpdateIdentifier(validationResult, PollingDetailsUpdateType.Person);

            var personId = validationResult.GetUpdatedId(VendorUpdateIdType.PersonId);
            // A passing validation without a PersonId still takes the reject branch.
            if (validationResult.IsSuccess && personId.HasValue)
            {
                _familyHistoryUpdateMessageCreator.CreateMessage(objContext, personId.Value, familyHistoryUpdate);
                objContext.SaveChanges();
            }
            else
            {
                RejectUpdate(objContext, familyHistoryUpdate, validationResult.ResultMessage);
            }
        }

        private void RejectUpdate(ObjectContext objectContext,
            FamilyHistoryUpdateDto familyHistoryUpdate, string rejectReason)
        {
            Logger.Instance().ErrorFormat("InteliChart Received FamilyHistoryUpdate Rejected {0}", rejectReason);
            // Unlike demographic rejections, the diagnostic details here hold only the reason and
            // carry no person identifiers or names.
            var diagnosticDetails = DiagnosticDetailsBuilder.Start()
                .WithReason(rejectReason)
                .Build();

            _inteliChartFamilyHistoryPollAcknowledgmentService.Reject(objectContext, familyHistoryUpdate, diagnosticDetails);

            // Saves the rejection record before the context is disposed at the end of
            // ProcessDemographicsUpdate.
            objectContext.SaveChanges();
        }
    }
}
