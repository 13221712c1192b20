/*
 * Turns a new self-registration DTO into a stored portal input message and reports the person as
 * successfully updated on the payload context. CreateMessage serializes the DTO to XML without
 * namespaces and wraps it in a premium portal input message with the self-registration subtype. It
 * hands that message to the message service and then records a PersonId success identifier.
 * Validate is separate from CreateMessage: it wraps the account validator's outcome in an
 * UpdateValidationResult with a prefixed error message.
 */
using cyviRix.FrameworkBO.DravaTo.Models;
using FluentValidation.Results;
using FrameworkBO.Server.InteliChart.Extensions;
using FrameworkBO.Server.InteliChart.Messages;
using FrameworkBO.Server.InteliChart.Models;
using cyviRix.Framework.Xml;
using cyviRix.FrameworkBO.InteliChart.Models;
using cyviRix.FrameworkBO.Util.ValidatorUtils;
using cyviRix.Prm.BusinessObject;
using System;

namespace FrameworkBO.Server.InteliChart.PatientInteraction
{
    public class NewSelfRegisteredAccountUpdateMessageCreator : INewSelfRegisteredAccountUpdateMessageCreator
    {
        private readonly IcPollNewSelfRegisteredAccountDataValidator _pollNewSelfRegisteredAccountDataValidator;
        private readonly IInteliChartMessageService _inteliChartMessageService;
        private readonly IForceResendOfSavePayload _forceResendOfSavePayload;
        private readonly Interfaces.IInteliChartIcMessageLogger _inteliChartIcMessageLogger;

        public NewSelfRegisteredAccountUpdateMessageCreator(IInteliChartMessageService inteliChartMessageService,
            IcPollNewSelfRegisteredAccountDataValidator pollNewSelfRegisteredAccountDataValidator,
            IForceResendOfSavePayload forceResendOfSavePayload,
            Interfaces.IInteliChartIcMessageLogger inteliChartIcMessageLogger)
        {
            _pollNewSelfRegisteredAccountDataValidator = pollNewSelfRegisteredAccountDataValidator;
            _inteliChartMessageService = inteliChartMessageService;
            _forceResendOfSavePayload = forceResendOfSavePayload;
            _inteliChartIcMessageLogger = inteliChartIcMessageLogger;
        }

        /// <summary>
        /// Success is recorded only after message creation returns, so an exception from the
        /// message service leaves nothing recorded. A null payloadContext skips the identifier
        /// entirely.
        /// </summary>
        public void CreateMessage(Neo.Core.ObjectContext objectContext, PayloadContext payloadContext, NewSelfRegistrationDto selfRegistrationDto, Guid personUid, string errorMessage  = "")
        {
            CreateNewSelfRegisteredAccountMessage(objectContext, personUid, selfRegistrationDto);

            var result = new UpdateValidationResult(false, null)
            { IsSuccess = true };
            result.AddId(VendorUpdateIdType.PersonId, personUid);
            payloadContext?.AddPayloadUpdateIdentifier(result, PollingDetailsUpdateType.Person);
        }

        private void CreateNewSelfRegisteredAccountMessage(Neo.Core.ObjectContext objectContext, Guid personUid, NewSelfRegistrationDto newSelfRegisteredAccountUpdate)
        {
            // The whole registration DTO becomes the message content as an XML string.
            var newSelfRegisteredAccountUpdateXml = newSelfRegisteredAccountUpdate.ToXElementWithoutNamespaces().ToString();
            var premiumPortalPatientInputMessage = new PremiumPortalPatientInputMessageDto
            {
                PersonUid = personUid,
                MessageSubTypeUid = SystemGuid.PremiumPortalPatientSelfRegistrationSubType,
                EncryptedValue = null,
                Content = newSelfRegisteredAccountUpdateXml,
                EncryptedValueIsRequired = false
            };
            _inteliChartMessageService.CreateDralanoMessage(objectContext, premiumPortalPatientInputMessage);
        }

        /// <summary>
        /// A valid DTO yields (true, null). An invalid one yields false with "Received
        /// NewSelfRegisteredAccount Cannot Be Processed " followed by the validator's errors.
        /// Unlike the appointment flow, no id is attached.
        /// </summary>
        public UpdateValidationResult Validate(IcInteliChartAccountDto updateDto)
        {
            UpdateValidationResult result;

            var validationResult = _pollNewSelfRegisteredAccountDataValidator.Validate(updateDto);
            if (validationResult.IsValid)
            {
                result = new UpdateValidationResult(true, null);
            }
            else
            {
                var errorMessage = $"Received NewSelfRegisteredAccount Cannot Be Processed {validationResult.AsErrorMessage()}";
                result = new UpdateValidationResult(false, errorMessage);
            }

            return result;
        }
    }
}
