/*
 * Validates an incoming insurance card update and, when it is valid, creates a patient-input
 * message whose content is the update serialized as XML. Either way it records a result carrying
 * the person id on the payload context. Invalid updates are also logged and a resend is forced,
 * unless the caller sets ignoreErrors. Validate always attaches the parsed person id, which is
 * Guid.Empty when VendorPersonId is not a GUID. Create relies on that id to address the message,
 * the log entry and the resend.
 */
using cyviRix.FrameworkBO.DravaTo.Models;
using Neo;
using FluentValidation.Results;
using FrameworkBO.Server.InteliChart.Extensions;
using FrameworkBO.Server.InteliChart.Interfaces;
using FrameworkBO.Server.InteliChart.Messages;
using FrameworkBO.Server.InteliChart.Models;
using cyviRix.FrameworkBO.InteliChart.Models;
using cyviRix.FrameworkBO.ServerLogging.Interfaces;
using cyviRix.FrameworkBO.Util.ValidatorUtils;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using System;
using cyviRix.Framework.Xml;

namespace FrameworkBO.Server.InteliChart.PatientInteraction
{
    public class InsuranceCardUpdateMessageCreator : IInsuranceCardUpdateMessageCreator
    {
        private readonly IcPollInsuranceCardDataValidator _pollInsuranceCardDataValidator;
        private readonly IInteliChartMessageService _inteliChartMessageService;
        private readonly IForceResendOfSavePayload _forceResendOfSavePayload;
        private readonly IInteliChartIcMessageLogger _inteliChartIcMessageLogger;

        public InsuranceCardUpdateMessageCreator(IInteliChartMessageService inteliChartMessageService,
            IcPollInsuranceCardDataValidator pollInsuranceCardDataValidator,
            IForceResendOfSavePayload forceResendOfSavePayload,
            IInteliChartIcMessageLogger inteliChartIcMessageLogger)
        {
            _pollInsuranceCardDataValidator = pollInsuranceCardDataValidator;
            _inteliChartMessageService = inteliChartMessageService;
            _forceResendOfSavePayload = forceResendOfSavePayload;
            _inteliChartIcMessageLogger = inteliChartIcMessageLogger;
        }

        /// <summary>
        /// Returns true only when validation passes; the person id falls back to Guid.Empty when
        /// none was recorded.
        /// </summary>
        public bool Create(ObjectContext objectContext, PayloadContext payloadContext, IcInsuranceCardInfoDto updateDto, bool ignoreErrors)
        {
            var validationResult = Validate(updateDto);
            var personUid = validationResult.GetUpdatedId(VendorUpdateIdType.PersonId) ?? Guid.Empty;

            if (validationResult.IsSuccess)
            {
                CreateMessage(payloadContext, updateDto, objectContext, personUid);
                return true;
            }

            // The failure is recorded on the payload context even when errors are ignored.
            payloadContext.AddPayloadUpdateIdentifier(validationResult, PollingDetailsUpdateType.Person);
            // The audit text is used only on the path below, where errors are not ignored.
            var auditMessage = "Received Primary Identification Update Cannot Be Processed " + validationResult.ResultMessage;
            if (ignoreErrors)
            {
                return false;
            }
            _inteliChartIcMessageLogger.WritePatientIntakeUpdateErrorToIcMessageLog(payloadContext, updateDto, personUid, auditMessage);
            // Requests a resend keyed by these payload and entity names, an empty GUID and the
            // person uid.
            _forceResendOfSavePayload.ForceResend("SaveInsurancePolicy", "PersonInsurancePlan", Guid.Empty, personUid);

            return false;
        }

        private void CreateMessage(PayloadContext payloadContext, IcInsuranceCardInfoDto updateDto, ObjectContext objectContext, Guid personUid)
        {
            CreatePrimaryIdentificationInfoMessage(objectContext, personUid, updateDto);
            // A fresh success result holding only the person id, so the payload context records
            // this person as updated.
            var updateValidationResult = new UpdateValidationResult(false) { IsSuccess = true };
            updateValidationResult.AddId(VendorUpdateIdType.PersonId, personUid);
            payloadContext.AddPayloadUpdateIdentifier(updateValidationResult, PollingDetailsUpdateType.Person);
        }

        private void CreatePrimaryIdentificationInfoMessage(ObjectContext objectContext, Guid personUid, IcInsuranceCardInfoDto updateDto)
        {
            // The DTO is serialized to XML without namespaces. It is sent with no encrypted value
            // and with EncryptedValueIsRequired false.
            var xml = updateDto.ToXElementWithoutNamespaces().ToString();

              var dto = new PremiumPortalPatientInputMessageDto
              {
                  PersonUid = personUid,
                  MessageSubTypeUid = SystemGuid.PremiumPortalDemographicsSubType,
                  EncryptedValue = null,
                  Variant = PremiumPortalPatientInputMessageVariants.InsuranceCard,
                  Content = xml,
                  EncryptedValueIsRequired = false
              };

              _inteliChartMessageService.CreateDralanoMessage(objectContext, dto);
        }

        private UpdateValidationResult Validate(IcInsuranceCardInfoDto updateDto)
        {
            var validationResult = _pollInsuranceCardDataValidator.Validate(updateDto);
            // TryParse leaves Guid.Empty when parsing fails, so "abc" yields Guid.Empty, which is
            // attached below whatever the validation outcome.
            Guid.TryParse(updateDto.VendorPersonId, out var personUid);

            UpdateValidationResult updateValidationResult;

            if (validationResult.IsValid)
            {
                updateValidationResult = new UpdateValidationResult(true);
            }
            else
            {
                // Validator errors are appended to a fixed prefix to form the result message.
                var errorMessage = "Received InsuranceCardInfoData Cannot Be Processed " + validationResult.AsErrorMessage();
                updateValidationResult = new UpdateValidationResult(false, errorMessage);
            }

            updateValidationResult.AddId(VendorUpdateIdType.PersonId, personUid);
            return updateValidationResult;
        }
    }
}
