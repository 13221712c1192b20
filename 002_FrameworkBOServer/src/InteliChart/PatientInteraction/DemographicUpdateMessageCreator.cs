/*
 * Turns a polled demographics update into a portal patient-input message. Validate passes the
 * update's vendor practice and person ids to the shared base check, which returns the patient's
 * person uid. CreateMessage takes that uid and serialises the whole update to XML without
 * namespaces. It wraps the XML in a message DTO with the demographics subtype and the update's
 * encrypted id, then has the message service create the message in the caller's object context.
 */
using cyviRix.FrameworkBO.DravaTo.Models;
using cyviRix.FrameworkBO.InteliChart.Models;
using cyviRix.FrameworkBO.Util;
using cyviRix.Framework.Xml;
using cyviRix.FrameworkBO.ServerLogging.Interfaces;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using System;
using FrameworkBO.Server.InteliChart.Infrastructure;
using FrameworkBO.Server.InteliChart.Interfaces;
using FrameworkBO.Server.InteliChart.Messages;
using FrameworkBO.Server.InteliChart.Models;
using ObjectContext = Neo.Core.ObjectContext;

namespace FrameworkBO.Server.InteliChart.PatientInteraction
{
    public class DemographicUpdateMessageCreator : UpdateMessageCreatorBase, IDemographicUpdateMessageCreator
    {
        private readonly IInteliChartMessageService _inteliChartMessageService;
        
        public DemographicUpdateMessageCreator(IInteliChartMessageService inteliChartMessageService
												, IVendorPracticeIdService vendorPracticeIdService
												, IInteliChartLogger logger)
								: base(vendorPracticeIdService, logger)
		{
            _inteliChartMessageService = inteliChartMessageService;
        }

		public void CreateMessage(ObjectContext objectContext, Guid personUid, DemographicsUpdateDto demographicsUpdate)
        {
            Logger.Instance().InfoFormat("Polling: Demographics Update Received Patient {0} EncryptedValue {1}", personUid, demographicsUpdate.Demographics.Id.EncryptedValue);
            // The entire update DTO, not just its Demographics part, becomes the message Content
            // as an XML string.
            var patientDemographicsXml = demographicsUpdate.ToXElementWithoutNamespaces().ToString();
            // Only this creator sets Variant to Default and EncryptedValueIsRequired to true. The
            // family, medical and social history creators leave both at the DTO's defaults.
            var dto = new PremiumPortalPatientInputMessageDto
            {
                PersonUid = personUid,
                MessageSubTypeUid = SystemGuid.PremiumPortalDemographicsSubType,
                EncryptedValue = demographicsUpdate.Demographics.Id.EncryptedValue,
                Variant = PremiumPortalPatientInputMessageVariants.Default,
                Content = patientDemographicsXml,
                EncryptedValueIsRequired = true
            };
			var message = _inteliChartMessageService.CreateDralanoMessage(objectContext, dto);
			// The null-conditional operators let this log line work when the service returns no
			// message. In that case it logs Guid.Empty as the message, a blank routing id and a
			// recipient count of 0.
			Logger.Instance().InfoFormat("Polling: Demographics Update Message Created Patient {0} EncryptedValue {1} Message {2} MessageRoutingId {3} Recipient Count {4}",
										 personUid, demographicsUpdate.Demographics.Id.EncryptedValue, message?.MessageUid ?? Guid.Empty,
										 message?.MessageRecipients.MessageRoutingId,
										 message?.MessageRecipients.Recipients?.Count ?? 0);
		}
		
		public UpdateValidationResult Validate(ObjectContext objectContext, DemographicsUpdateDto demographicsUpdateDto)
		{
			// Only the vendor practice and person ids are checked. The demographics content itself
			// is not validated here.
			return Validate(objectContext, demographicsUpdateDto.VendorPracticeId, demographicsUpdateDto.VendorPersonId);
		}
	}
}
