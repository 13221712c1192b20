/*
 * Polls for medication refill requests and records each one as a prescription refill message.
 * ProcessSuccessPollResult deserializes the reply and passes each refill to ProcessUpdate, which
 * first asks IInteliChartRxService to create the refill message. Only when that fails, and the
 * vendor patient and provider ids both parse as Guids, does it fall back to a portal secure
 * message. For that fallback, CreatePollMedRefillMessage assembles an IcMessageDto from the
 * patient to the provider, and CreateMedRefillRequestBody fills its text from both Person records.
 * The context is saved only if the message is created. Other failures are logged through LogError.
 */
using System;
using Neo.Core;
using FrameworkBO.Server.InteliChart.Infrastructure;
using FrameworkBO.Server.InteliChart.Interfaces;
using FrameworkBO.Server.InteliChart.Messages;
using FrameworkBO.Server.InteliChart.Models;
using FrameworkBO.Server.InteliChart.Models.WebApi.PatientInteractions.PatientUpdates;
using Newtonsoft.Json;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.ServerLogging.Interfaces;
using cyviRix.FrameworkBO.Util.ServiceUtils;
using cyviRix.Prm.BusinessObject;
using AppService.Core.BusinessObjects.Extensions;
using Neo.Extensions;
using cyviRix.FrameworkBO.Util.MobileUtils;

namespace FrameworkBO.Server.InteliChart.PayloadsPolling
{
    [ServiceInstance(ServiceID = "FrameworkBO.Server.InteliChart.PayloadsPolling.PollMedRefillRequestsDiscreteData", ServiceVersion = "1.0", ServiceName = "PollMedRefillRequestsDiscreteData", ServiceDescription = "Service to poll MedRefillRequestsDiscreteData.")]
    public class PollMedRefillRequestsDiscreteData : InteliChartPollingProcessorBase, IInteliChartPollingProcessor
    {
        private readonly IInteliChartRxService _inteliChartRxService;
        private readonly IIcSecureMessageService _icSecureMessageService;

        public PollMedRefillRequestsDiscreteData(IAppServerDbContext dbContextProvider, IInteliChartLogger logger, IInteliChartRxService inteliChartRxService,
            IIcSecureMessageService icSecureMessageService) : base(dbContextProvider, logger, null)
        {
            _inteliChartRxService = inteliChartRxService;
            _icSecureMessageService = icSecureMessageService;
        }

        public override void ProcessSuccessPollResult(PayloadContext payloadContext)
        {
            try
            {
                var response = ConvertToDto<PollMedRefillRequestsDiscreteDataResponseDto>(payloadContext.RawReturn);

                if (response.Success)
                {
                    // Refills are processed in reply order. An exception in one ends the loop and
                    // is logged below without being rethrown.
                    foreach (var medRefillDto in response.MedRefills)
                    {
                        ProcessUpdate(payloadContext, medRefillDto);
                    }
                }
                else
                {
                    PollingErrorInResponse(payloadContext, response.ErrorMessage);
                }
            }
            catch (Exception e)
            {
                Logger.Instance().Error($"{InstanceId} Error", e);
            }
        }

        private void ProcessUpdate(PayloadContext payloadContext, MedRefillDto medRefillDto)
        {
            // A successful result needs no further work here; everything after this handles the
            // failure case.
            var result = _inteliChartRxService.CreateRxRefillMessage(medRefillDto);
            
            if (result.IsFailure)
            {
                // Both ids must parse as Guids because they are used to load the patient and
                // provider Person records. If either does not parse, the refill is only logged.
                if (Guid.TryParse(medRefillDto.VendorPersonId, out Guid patientId) && Guid.TryParse(medRefillDto.VendorProviderId, out Guid providerId))
                {
                    using (var objectContext = DbContextProvider.GetDefaultObjectContext(nameof(PollMedRefillRequestsDiscreteData) + "." + nameof(ProcessUpdate)))
                    {
                        IcMessageDto icMessageDto = CreatePollMedRefillMessage(objectContext, medRefillDto, patientId, providerId);
                        // The fallback message is filed under
                        // PremiumPortalRxRefillRequestMessageSubType.
                        var portalMessageSubTypeId = SystemGuid.PremiumPortalRxRefillRequestMessageSubType;

                        var secureMessageResult = _icSecureMessageService.CreateDralanoMessage(objectContext, icMessageDto,
                            portalMessageSubTypeId, payloadContext);
                        if (secureMessageResult.Success)
                        {
                            // Only a created message is saved; otherwise the context is disposed
                            // without saving.
                            objectContext.SaveChanges();
                        }
                        else
                        {
                            // The logged description comes from the failed Rx refill result, not
                            // from the secure message attempt.
                            LogError(medRefillDto, result.GetErrorDescription());
                        }
                    }
                }
                else
                {
                    LogError(medRefillDto, result.GetErrorDescription());
                }
            }
        }

        /// <summary>
        /// Deserializes a refill poll reply itself. An argument error, such as a null string, or
        /// any Json.NET JsonException becomes a failed DTO with a deserialize error message instead
        /// of an exception.
        /// </summary>
        public PollMedRefillRequestsDiscreteDataResponseDto ConvertToDto(string receivedJson)
        {
            try
            {
                return JsonConvert.DeserializeObject<PollMedRefillRequestsDiscreteDataResponseDto>(receivedJson);
            }
            catch (Exception ex) when (ex is ArgumentException || ex is Newtonsoft.Json.JsonException)
            {
                return new PollMedRefillRequestsDiscreteDataResponseDto
                {
                    Success = false,
                    ErrorMessage = $"{InstanceId} Unable to deserialize received message."
                };
            }
        }

        /// <summary>
        /// Addresses the message from the vendor patient to the single vendor provider, with no
        /// attachments and the creation time in UTC.
        /// </summary>
        private IcMessageDto CreatePollMedRefillMessage(ObjectContext objectContext, MedRefillDto medRefillDto, Guid patientId, Guid providerId)
        {
            IcMessageDto resultMessage = new IcMessageDto();
            resultMessage.Id = new IcMessageIdDto { EncryptedValue = string.Empty };
            resultMessage.Subject = "Patient Portal Rx Refill";
            resultMessage.Body = CreateMedRefillRequestBody(objectContext, medRefillDto, patientId, providerId);
            resultMessage.CreateDate = DateTime.UtcNow;
            resultMessage.PracticeOfInterestVendorId = medRefillDto.VendorPracticeId;
            resultMessage.Attachments = Array.Empty<IcMessageAttachment>();
            resultMessage.ToVendorUserList = new string[] { medRefillDto.VendorProviderId };
            resultMessage.FromVendorPersonId = medRefillDto.VendorPersonId;

            return resultMessage;
        }

        /// <summary>
        /// A missing patient, provider or Address1 leaves the matching fields blank in the body.
        /// </summary>
        private string CreateMedRefillRequestBody(ObjectContext objectContext, MedRefillDto medRefillDto, Guid patientId, Guid providerId)
        {
            Person vendorPatient = objectContext.GetObject<Person>(patientId);
            Person vendorProvider = objectContext.GetObject<Person>(providerId);
            // Birthdate and the other values are formatted by string interpolation, so their text
            // follows the current culture.
            return $"Patient Portal Prescription Refill Request{Environment.NewLine}" +
                   $"{Environment.NewLine}" +
                   $"Medication: {medRefillDto.Sig}{Environment.NewLine}" +
                   $"{Environment.NewLine}" +
                   $"Prescribed by: {vendorProvider?.FullDisplayName}{Environment.NewLine}" +
                   $"Patient: {vendorPatient?.FullDisplayName}{Environment.NewLine}" +
                   $"Date of Birth: {vendorPatient?.Birthdate}{Environment.NewLine}" +
                   $"Address:{Environment.NewLine}" +
                   $"{vendorPatient?.Address1?.AddressString}{Environment.NewLine}" +
                   $"Phone: {vendorPatient?.PreferredPhoneNumber()?.PhoneNumber}{Environment.NewLine}" +
                   $"Refill Requested By: {vendorPatient?.FullDisplayName}";
        }

        /// <summary>
        /// Writes one error line naming the vendor patient id, the vendor medication id and the
        /// failure text.
        /// </summary>
        private void LogError(MedRefillDto medRefillDto, string errorMessage)
        {
            Logger.Instance().ErrorFormat(
                "InteliChart Refill Request for Patient {0} for RelPatientMedicationUid {1} failed to process. {2}",
                medRefillDto.VendorPersonId, medRefillDto.VendorMedicationId, errorMessage);
        }
    }
}
