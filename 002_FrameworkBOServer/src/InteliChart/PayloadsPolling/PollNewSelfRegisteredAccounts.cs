/*
 * Polls for newly self-registered accounts and turns each one into a message. Every account is
 * wrapped in a NewSelfRegistrationDto, validated and matched against existing patients. It is then
 * passed to the message creator with either the matched person id or Guid.Empty, plus any match
 * errors. Each account is handled in its own object context, which is saved once a message has
 * been created.
 */
using System;
using FrameworkBO.Server.InteliChart.Infrastructure;
using FrameworkBO.Server.InteliChart.Interfaces;
using FrameworkBO.Server.InteliChart.Models;
using FrameworkBO.Server.InteliChart.PatientInteraction;
using cyviRix.Framework.Interfaces;
using cyviRix.Framework.Util;
using cyviRix.FrameworkBO.InteliChart.Models;
using cyviRix.FrameworkBO.InteliChart.Polling;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.ServerLogging.Interfaces;
using cyviRix.FrameworkBO.Util.ServiceUtils;
using Neo.Core;
using Newtonsoft.Json;

namespace FrameworkBO.Server.InteliChart.PayloadsPolling
{
    public class PollNewSelfRegisteredAccounts : InteliChartPollingProcessorBase, IInteliChartPollingProcessor, IServiceInstanceWithInstanceId
    {
        private readonly INewSelfRegisteredAccountUpdateMessageCreator _selfRegisteredAccountMessageCreator;
        private readonly ISelfRegisteredAccountPatientMatchService _selfRegisteredAccountPatientMatchService;

        public PollNewSelfRegisteredAccounts(INewSelfRegisteredAccountUpdateMessageCreator newSelfRegisteredAccountUpdateMessageCreator, IAppServerDbContext dbContextProvider, IInteliChartLogger logger, ISelfRegisteredAccountPatientMatchService selfRegisteredAccountPatientMatchService) : base(dbContextProvider, logger)
        {
            _selfRegisteredAccountMessageCreator = newSelfRegisteredAccountUpdateMessageCreator;
            _selfRegisteredAccountPatientMatchService = selfRegisteredAccountPatientMatchService;
            SendOnce = true;
        }

        public override void ProcessSuccessPollResult(PayloadContext payloadContext)
        {
            try
            {
                var response = ConvertToDto<PollNewSelfRegisteredAccountsResponseDto>(payloadContext.RawReturn);
                if (response.Success)
                {
                    foreach (var dto in response.SelfRegisteredAccounts)
                    {
                        // The wrapper carries the matched patient ids along with the account to
                        // the message creator.
                        var registrationDto = new NewSelfRegistrationDto();
                        registrationDto.InteliChartAccountDto = dto;
                        ProcessUpdate(payloadContext, registrationDto);
                    }
                }
                else
                {
                    PollingErrorInResponse(payloadContext, response.ErrorMessage);
                }
            }
            catch (Exception e) when (e is ArgumentException || e is JsonException)
            {
                // An ArgumentException or JsonException is only logged. Accounts after the failing
                // one are not processed, and nothing is recorded on the payload.
                Logger.Instance().Error($"{InstanceId} Error", e);
            }
        }

        private void ProcessUpdate(PayloadContext payloadContext, NewSelfRegistrationDto selfRegistrationDto)
        {
            using (var objectContext = DbContextProvider.GetDefaultObjectContext(TraceLocationService.TraceLocation()))
            {
                // An account that fails validation gets no message and causes no save.
                if (_selfRegisteredAccountMessageCreator.Validate(selfRegistrationDto.InteliChartAccountDto).IsSuccess)
                {
                    var matchingResult = _selfRegisteredAccountPatientMatchService.GetPatient(objectContext, selfRegistrationDto.InteliChartAccountDto);
                    // Branch order matters: a failed match wins, then more than one match, then a
                    // single patient. For example, a match result holding two guids and a Patient
                    // takes the second branch and passes Guid.Empty, so no single person is
                    // chosen.
                    if (matchingResult.Result.IsFailure)
                    {
                        _selfRegisteredAccountMessageCreator.CreateMessage(objectContext, payloadContext, selfRegistrationDto, Guid.Empty, matchingResult.Result.GetValidationResultErrorMessages());
                    }
                    else if (matchingResult.MatchedPatientGuids is { Count: > 1})
                    {
                        selfRegistrationDto.MatchedPatientGuids = matchingResult.MatchedPatientGuids;
                        _selfRegisteredAccountMessageCreator.CreateMessage(objectContext, payloadContext, selfRegistrationDto, Guid.Empty, string.Empty);
                    }
                    else if (matchingResult.Patient is not null)
                    {
                        // A single match passes the patient's PersonUid and no error text.
                        _selfRegisteredAccountMessageCreator.CreateMessage(objectContext, payloadContext, selfRegistrationDto, matchingResult.Patient.PersonUid, string.Empty);
                    }
                    else if (matchingResult.Patient == null)
                    {
                        // No match creates the message with Guid.Empty and no error text.
                        _selfRegisteredAccountMessageCreator.CreateMessage(objectContext, payloadContext, selfRegistrationDto, Guid.Empty, string.Empty);
                    }
                    // Runs for every valid account, whichever branch created the message.
                    objectContext.SaveChanges();
                }
            }
        }
    }
}
