/*
 * Turns a polled medical history update into a portal patient-input message. Validate sends the
 * update's vendor practice and person ids to the base check, which resolves the patient's person
 * uid. CreateMessage serialises the complete update to XML without namespaces. It builds a message
 * DTO from the medical history subtype, the update's encrypted medical history id and that XML,
 * then has the message service create the message within the caller's object context.
 */
using cyviRix.FrameworkBO.DravaTo.Models;
using cyviRix.Framework.Xml;
using cyviRix.FrameworkBO.InteliChart.Models;
using cyviRix.Prm.BusinessObject;
using System;
using cyviRix.FrameworkBO.ServerLogging.Interfaces;
using Neo.Core;
using FrameworkBO.Server.InteliChart.Infrastructure;
using FrameworkBO.Server.InteliChart.Interfaces;
using FrameworkBO.Server.InteliChart.Messages;
using FrameworkBO.Server.InteliChart.Models;
using ObjectContext = Neo.Core.ObjectContext;

namespace FrameworkBO.Server.InteliChart.PatientInteraction
{
    public class MedicalHistoryUpdateMessageCreator : UpdateMessageCreatorBase, CyviRixlHistoryUpdateMessageCreator
    {
        private readonly IInteliChartMessageService _inteliChartMessageService;

        public MedicalHistoryUpdateMessageCreator(IInteliChartMessageService inteliChartMessageService
												, IVendorPracticeIdService vendorPracticeIdService
												, IInteliChartLogger logger)
								: base(vendorPracticeIdService, logger)
		{
            _inteliChartMessageService = inteliChartMessageService;
        }

        public void CreateMessage(ObjectContext objectContext, Guid personUid, MedicalHistoryUpdateDto medicalHistoryUpdate)
        {
            Logger.Instance().InfoFormat("Polling: Medical History Update Received Patient {0} EncryptedValue {1}", personUid, medicalHistoryUpdate.MedicalHistoryId.EncryptedValue);
            var medicalHistoryUpdateXml = medicalHistoryUpdate.ToXElementWithoutNamespaces().ToString();
            // Variant and EncryptedValueIsRequired are left at the DTO's defaults here, as in the
            // family and social history creators.
            var dto = new PremiumPortalPatientInputMessageDto
            {
                PersonUid = personUid,
                MessageSubTypeUid = SystemGuid.PremiumPortalMedicalHistorySubType,
                EncryptedValue = medicalHistoryUpdate.MedicalHistoryId.EncryptedValue,
				Content = medicalHistoryUpdateXml
			};
			var message = _inteliChartMessageService.CreateDralanoMessage(objectContext, dto);
			// When the service returns null, the null-conditional chain logs Guid.Empty, no
			// routing id and a recipient count of 0 rather than failing.
			Logger.Instance().InfoFormat("Polling: Medical History Update Message Created Patient {0} EncryptedValue {1} Message {2} MessageRoutingId {3} Recipient Count {4}",
										 personUid, medicalHistoryUpdate.MedicalHistoryId.EncryptedValue, message?.MessageUid ?? Guid.Empty,
										 message?.MessageRecipients.MessageRoutingId,
										 message?.MessageRecipients.Recipients?.Count ?? 0);
		}

		public UpdateValidationResult Validate(ObjectContext objectContext, MedicalHistoryUpdateDto medicalHistoryUpdate)
		{
			// Validation covers only the vendor ids, not the medical history content.
			return Validate(objectContext, medicalHistoryUpdate.VendorPracticeId, medicalHistoryUpdate.VendorPersonId);
		}
	}
}
