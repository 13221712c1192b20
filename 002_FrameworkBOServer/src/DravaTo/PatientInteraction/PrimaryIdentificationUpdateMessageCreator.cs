/*
 * Turns a polled primary-identification update for a person into a portal patient-input message.
 * Create validates the DTO and parses VendorPersonId. On success it serialises the DTO to XML
 * without namespaces, creates the message through IInteliChartMessageService, records a success
 * identifier on the PayloadContext and returns true. On failure it returns false, and unless
 * ignoreErrors is set it also records the failed result, logs the error and forces a resend of the
 * person save payload.
 */
using System;
using System.Net.Http;
using AppService.Frameworks.Validation;
using FluentValidation;
using FrameworkBO.Server.InteliChart.Extensions;
using FrameworkBO.Server.InteliChart.Interfaces;
using FrameworkBO.Server.InteliChart.Messages;
using FrameworkBO.Server.InteliChart.Models;
using cyviRix.Framework.Xml;
using cyviRix.FrameworkBO.DravaTo.Models;
using cyviRix.FrameworkBO.InteliChart.Models;
using cyviRix.FrameworkBO.Util.ValidatorUtils;
using Neo.Core;

namespace FrameworkBO.Server.InteliChart.PatientInteraction
{
    public class PrimaryIdentificationUpdateMessageCreator : IPrimaryIdentificationUpdateMessageCreator
    {
        private readonly IcPollPrimaryIdentificationDataValidator _pollPrimaryIdentificationDataValidator;
        private readonly IInteliChartMessageService _dravaToMessageService;
        private readonly IForceResendOfSavePayload _forceResendOfSavePayload;
        private readonly IInteliChartIcMessageLogger _dravaToIcMessageLogger;

        public PrimaryIdentificationUpdateMessageCreator(IInteliChartMessageService dravaToMessageService,
            IcPollPrimaryIdentificationDataValidator pollPrimaryIdentificationDataValidator, IForceResendOfSavePayload forceResendOfSavePayload, IInteliChartIcMessageLogger dravaToIcMessageLogger)
        {
            _pollPrimaryIdentificationDataValidator = pollPrimaryIdentificationDataValidator;
            _dravaToMessageService = dravaToMessageService;
            _forceResendOfSavePayload = forceResendOfSavePayload;
            _dravaToIcMessageLogger = dravaToIcMessageLogger;
        }

        public bool Create(ObjectContext objectContext, PayloadContext payloadContext, IcPrimaryIdentificationInfoDto updateDto, bool ignoreErrors)
        {
            var updateValidationResult = Validate(updateDto);
            // An unparseable VendorPersonId becomes Guid.Empty in Validate, and that empty id is
            // used downstream.
            var personUid = updateValidationResult.GetUpdatedId(VendorUpdateIdType.PersonId) ?? Guid.Empty;
            
            if (updateValidationResult.IsSuccess)
            {
                CreateMessage(payloadContext, updateDto, objectContext, personUid);
                return true;
            }
            
            // With ignoreErrors set, a failure leaves no trace: no payload identifier, no log
            // entry and no resend.
            if (ignoreErrors)
            {
                return false;
            }
            
            payloadContext.AddPayloadUpdateIdentifier(updateValidationResult, PollingDetailsUpdateType.Person);
            var commandResultErrorMessage =
                $"Received Primary Identification Update Cannot Be Processed {updateValidationResult.ResultMessage}";
            
            _dravaToIcMessageLogger.WritePatientIntakeUpdateErrorToIcMessageLog(payloadContext, updateDto, personUid,
                commandResultErrorMessage);
            
            // The resend targets the "SavePerson" payload for "Patient", even when personUid is
            // Guid.Empty.
            _forceResendOfSavePayload.ForceResend("SavePerson", "Patient", personUid);
            return false;
        }

        private void CreateMessage(PayloadContext payloadContext, IcPrimaryIdentificationInfoDto updateDto, ObjectContext objectContext, Guid personUid)
        {
            // The message is created before the success identifier is recorded, so if creation
            // throws, no identifier is added.
            CreatePrimaryIdentificationInfoMessage(objectContext, personUid, updateDto);
            
            var updateValidationResult = new UpdateValidationResult(false) {IsSuccess = true};
            updateValidationResult.AddId(VendorUpdateIdType.PersonId, personUid);
            
            payloadContext.AddPayloadUpdateIdentifier(updateValidationResult, PollingDetailsUpdateType.Person);
        }

        private void CreatePrimaryIdentificationInfoMessage(ObjectContext objectContext, Guid personUid,
            IcPrimaryIdentificationInfoDto primaryIdentificationUpdate)
        {
            // The message content is the DTO's XML with namespaces stripped.
            var updateXML = primaryIdentificationUpdate.ToXElementWithoutNamespaces().ToString();

            // No encrypted value is sent and none is required. The message is marked as the
            // driver's-licence variant under the demographics subtype.
            var dralanoMessage = new PremiumPortalPatientInputMessageDto
            {
                PersonUid = personUid,
                MessageSubTypeUid = cyviRix.Prm.BusinessObject.SystemGuid.PremiumPortalDemographicsSubType,
                EncryptedValue = null,
                Variant = PremiumPortalPatientInputMessageVariants.DriversLicense,
                Content = updateXML,
                EncryptedValueIsRequired = false
            };

            _dravaToMessageService.CreateDralanoMessage(objectContext, dralanoMessage);
        }

        private UpdateValidationResult Validate(IcPrimaryIdentificationInfoDto updateDto)
        {
            
            UpdateValidationResult updateValidationResult;
            
            var validationResult = _pollPrimaryIdentificationDataValidator.Validate(updateDto);
            // On failure TryParse sets personUid to Guid.Empty, and that value is still added
            // below.
            var parseResult = Guid.TryParse(updateDto.VendorPersonId, out var personUid);
            if (validationResult.IsValid)
            {
                
                updateValidationResult = new UpdateValidationResult(true);
            }

            else
            {
                var resultMessage = $"Received PrimaryIdentificationData Cannot Be Processed {validationResult.AsErrorMessage()}";
                updateValidationResult = new UpdateValidationResult(false, resultMessage);
            }

            
            // The parsed id is attached to both valid and invalid results, so Create can read it
            // back on either path.
            updateValidationResult.AddId(VendorUpdateIdType.PersonId, personUid);
            
            return updateValidationResult;
        }
    }
}
