/*
 * Polling processor for newly self-registered portal accounts. It parses the raw response and
 * wraps each returned account in a NewSelfRegistrationDto. Each account is processed in its own
 * object context: it is validated, matched against patients, turned into exactly one update
 * message chosen by the match outcome, and saved. Because every account commits separately, a
 * caught exception partway through the list leaves earlier accounts saved and skips the rest.
 */
using System;
using FrameworkBO.Server.InteliChart.Models;
using FrameworkBO.Server.InteliChart.PatientInteraction;
using cyviRix.Framework.Interfaces;
using cyviRix.FrameworkBO.InteliChart.Models;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.ServerLogging.Interfaces;
using cyviRix.Prm.BusinessObject;
using Newtonsoft.Json;
using Neo.Core;
using cyviRix.FrameworkBO.InteliChart.Polling;
using FrameworkBO.Server.InteliChart.Infrastructure;
using FrameworkBO.Server.InteliChart.Interfaces;

namespace FrameworkBO.Server.InteliChart.PayloadsPolling.PatientAccountAdministration
{
    public class PollNewSelfRegisteredAccounts : InteliChartPollingProcessorBase, IInteliChartPollingProcessor
    {
        private readonly INewSelfRegisteredAccountUpdateMessageCreator _selfRegisteredAccountMessageCreator;
        private readonly ISelfRegisteredAccountPatientMatchService _selfRegisteredAccountPatientMatchService;

        public PollNewSelfRegisteredAccounts(INewSelfRegisteredAccountUpdateMessageCreator newSelfRegisteredAccountUpdateMessageCreator, IAppServerDbContext dbContextProvider, IInteliChartLogger logger,
            ISelfRegisteredAccountPatientMatchService selfRegisteredAccountPatientMatchService) : base(dbContextProvider, logger)
        {
            _selfRegisteredAccountMessageCreator = newSelfRegisteredAccountUpdateMessageCreator;
            _selfRegisteredAccountPatientMatchService = selfRegisteredAccountPatientMatchService;
            SendOnce = true;
        }


        /// <summary>
        /// Handle polling response.
        /// </summary>
        /// <param name="payloadContext">Issues responses encountered.</param>
        public override void ProcessSuccessPollResult(PayloadContext payloadContext)
        {
            try
            {
                var pollingResponse = ConvertToDto<PollNewSelfRegisteredAccountsResponseDto>(payloadContext.RawReturn);
                if (pollingResponse.Success)
                {
                    foreach (var inteliChartAccountDto in pollingResponse.SelfRegisteredAccounts)
                    {
                        var selfRegistrationDto = new NewSelfRegistrationDto
                        {
                            InteliChartAccountDto = inteliChartAccountDto
                        };
                        // Accounts are handled one at a time, in response order.
                        ProcessUpdate(payloadContext, selfRegistrationDto);
                    }
                }
                else
                {
                    PollingErrorInResponse(payloadContext, pollingResponse.ErrorMessage);
                }
            }
            catch (Exception e)
                when(e is ArgumentException || e is JsonException)
            {
                // Only argument and JSON exceptions are logged here; any other exception
                // propagates out of the loop.
                Logger.Instance().Error($"{InstanceId} Error", e);
            }
        }

        private void ProcessUpdate(PayloadContext payloadContext, NewSelfRegistrationDto selfRegistrationDto)
        {
            // A fresh context per account keeps one account's changes out of another's save. The
            // using declaration disposes it when the method returns.
            using var context = DbContextProvider.GetDefaultObjectContext(TraceLocationService.TraceLocation());

            {
                // Check to ensure any invalid values have NOT been entered. Do NOT attempt
                // patient assignment/verification if an error.
                var messageValidationResult = _selfRegisteredAccountMessageCreator.Validate(selfRegistrationDto.InteliChartAccountDto);
                // When validation fails, no message is created and SaveChanges is not called, so
                // the account leaves no trace from this method.
                if (messageValidationResult.IsSuccess)
                {
                    // Find a patient, if any.
                    var matchResults = _selfRegisteredAccountPatientMatchService.GetPatient(context, selfRegistrationDto.InteliChartAccountDto);


                    if (matchResults.Result.IsFailure)
                    {
                        // Error occurred during processing. Create update in inbox to notify administrator
                        // but send patient an appropriate message.
                        _selfRegisteredAccountMessageCreator.CreateMessage(context, payloadContext, selfRegistrationDto,
                            System.Guid.Empty, matchResults.Result.GetValidationResultErrorMessages());
                    }
                    else if (matchResults.MatchedPatientGuids != null && matchResults.MatchedPatientGuids.Count > 1)
                    {
                        // The multiple-match check runs before the single-patient check, so more
                        // than one candidate wins even if Patient is also set. The candidates
                        // travel on the DTO while the patient id passed is Guid.Empty. For
                        // example, two matched Guids give a message with both candidates and no
                        // assigned patient.
                        selfRegistrationDto.MatchedPatientGuids = matchResults.MatchedPatientGuids;

                        _selfRegisteredAccountMessageCreator.CreateMessage(context, payloadContext, selfRegistrationDto,
                            System.Guid.Empty, string.Empty);

                    }
                    else if (matchResults.Patient != null)
                    {
                        // Exactly one match: the message carries that patient's PersonUid.
                        _selfRegisteredAccountMessageCreator.CreateMessage(context, payloadContext, selfRegistrationDto,
                            matchResults.Patient.PersonUid, string.Empty);

                       
                    }
                    else if(matchResults.Patient == null)
                    {

                        // This branch is always true when reached, so every validated account
                        // produces exactly one CreateMessage call. With no match, the patient id
                        // is Guid.Empty and no candidates are attached.
                        _selfRegisteredAccountMessageCreator.CreateMessage(context, payloadContext, selfRegistrationDto,
                            System.Guid.Empty, string.Empty);
                    }

                    // One save per account commits whatever the message creator added to this
                    // context.
                    context.SaveChanges();
                }
            }
        }
    }
}
