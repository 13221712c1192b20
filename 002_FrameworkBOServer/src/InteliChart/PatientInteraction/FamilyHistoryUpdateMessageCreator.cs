/*
 * Turns a polled family history update into a portal patient-input message. Validate gives the
 * update's vendor practice and person ids to the base check, which yields the patient's person
 * uid. CreateMessage serialises the full update to namespace-free XML. It builds a message DTO
 * with the family history subtype, the update's encrypted family history id and that XML, then
 * creates the message through the message service in the supplied object context.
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

namespace FrameworkBO.Server.InteliChart.PatientInteraction
{
    public class FamilyHistoryUpdateMessageCreator : UpdateMessageCreatorBase, IFamilyHistoryUpdateMessageCreator
    {
        private readonly IInteliChartMessageService _inteliChartMessageService;

        public FamilyHistoryUpdateMessageCreator(IInteliChartMessageService inteliChartMessageService
												, IVendorPracticeIdService vendorPracticeIdService
												, IInteliChartLogger logger) 
								: base(vendorPracticeIdService, logger)
		{
            _inteliChartMessageService = inteliChartMessageService;
        }

		public void CreateMessage(ObjectContext objectContext, Guid personUid, FamilyHistoryUpdateDto familyHistoryUpdate)
        {
            Logger.Instance().InfoFormat("Polling: Family History Update Received Patient {0} EncryptedValue {1}", personUid, familyHistoryUpdate.FamilyHistoryId.EncryptedValue);
            var familyHistoryUpdateXml = familyHistoryUpdate.ToXElementWithoutNamespaces().ToString();
            // Variant and EncryptedValueIsRequired are not set here, unlike in the demographics
            // creator, so they keep the DTO's defaults.
            var dto = new PremiumPortalPatientInputMessageDto
            {
                PersonUid = personUid,
                MessageSubTypeUid = SystemGuid.PremiumPortalFamilyHistorySubType,
                EncryptedValue = familyHistoryUpdate.FamilyHistoryId.EncryptedValue,
                Content = familyHistoryUpdateXml,
            };
			var message = _inteliChartMessageService.CreateDralanoMessage(objectContext, dto);
			// If the service returns null, this log shows Guid.Empty as the message, no routing id
			// and 0 recipients instead of throwing.
			Logger.Instance().InfoFormat("Polling: Family History Update Message Created Patient {0} EncryptedValue {1} Message {2} MessageRoutingId {3} Recipient Count {4}",
										 personUid, familyHistoryUpdate.FamilyHistoryId.EncryptedValue, message?.MessageUid ?? Guid.Empty,
										 message?.MessageRecipients.MessageRoutingId,
										 message?.MessageRecipients.Recipients?.Count ?? 0);
		}

		public UpdateValidationResult Validate(ObjectContext objectContext, FamilyHistoryUpdateDto familyHistoryUpdate)
		{
			// Only the vendor ids are checked here, not the family history content.
			return Validate(objectContext, familyHistoryUpdate.VendorPracticeId, familyHistoryUpdate.VendorPersonId);
		}

    }
}
