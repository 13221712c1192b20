/*
 * Turns a polled social history update into a portal patient-input message. Validate forwards the
 * update's vendor practice and person ids to the base check, which returns the patient's person
 * uid. CreateMessage serialises the whole update to namespace-free XML. It puts the XML into a
 * message DTO along with the social history subtype and the update's encrypted social history id,
 * then asks the message service to create the message in the supplied object context.
 */
using cyviRix.FrameworkBO.DravaTo.Models;
using System;
using FrameworkBO.Server.InteliChart.Infrastructure;
using FrameworkBO.Server.InteliChart.Interfaces;
using FrameworkBO.Server.InteliChart.Messages;
using FrameworkBO.Server.InteliChart.Models;
using cyviRix.Framework.Xml;
using cyviRix.FrameworkBO.InteliChart.Models;
using cyviRix.FrameworkBO.ServerLogging.Interfaces;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using ObjectContext = Neo.Core.ObjectContext;

namespace FrameworkBO.Server.InteliChart.PatientInteraction
{
    public class SocialHistoryUpdateMessageCreator : UpdateMessageCreatorBase, ISocialHistoryUpdateMessageCreator
    {
        private readonly IInteliChartMessageService _inteliChartMessageService;

        public SocialHistoryUpdateMessageCreator(IInteliChartMessageService inteliChartMessageService
												, IVendorPracticeIdService vendorPracticeIdService
												, IInteliChartLogger logger)
								: base(vendorPracticeIdService, logger)
        {
            _inteliChartMessageService = inteliChartMessageService;
        }

        public void CreateMessage(ObjectContext objectContext, Guid personUid, SocialHistoryUpdateDto socialHistoryUpdateDto)
        {
            Logger.Instance().InfoFormat("Polling: Social History Update Received Patient {0} EncryptedValue {1}", personUid, socialHistoryUpdateDto.SocialHistoryId.EncryptedValue);
            var socialHistoryUpdateXml = socialHistoryUpdateDto.ToXElementWithoutNamespaces().ToString();
            // Unlike the demographics creator, this one does not set Variant or
            // EncryptedValueIsRequired, so both keep the DTO's defaults.
            var dto = new PremiumPortalPatientInputMessageDto
            {
                PersonUid = personUid,
                MessageSubTypeUid = SystemGuid.PremiumPortalSocialHistorySubType,
                EncryptedValue = socialHistoryUpdateDto.SocialHistoryId.EncryptedValue,
                Content = socialHistoryUpdateXml
            };
			var message = _inteliChartMessageService.CreateDralanoMessage(objectContext, dto);
			// If no message comes back, the log records Guid.Empty, an empty routing id and a
			// recipient count of 0 instead of throwing.
			Logger.Instance().InfoFormat("Polling: Social History Update Message Created Patient {0} EncryptedValue {1} Message {2} MessageRoutingId {3} Recipient Count{4}",
										 personUid, socialHistoryUpdateDto.SocialHistoryId.EncryptedValue, message?.MessageUid ?? Guid.Empty,
										 message?.MessageRecipients.MessageRoutingId,
										 message?.MessageRecipients.Recipients?.Count ?? 0);
		}

		public UpdateValidationResult Validate(ObjectContext objectContext, SocialHistoryUpdateDto socialHistoryUpdate)
		{
			// Only the vendor practice and person ids are validated; the social history content is
			// not inspected.
			return Validate(objectContext, socialHistoryUpdate.VendorPracticeId, socialHistoryUpdate.VendorPersonId);
		}
	}
}
