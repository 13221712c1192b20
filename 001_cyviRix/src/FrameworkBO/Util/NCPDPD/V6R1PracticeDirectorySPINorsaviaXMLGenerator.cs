/*
 * Builds the PracticeDirectorySPI request document. Its root carries export version attributes and
 * child elements for the customer number, mailbox name, and vendor and application identifiers.
 * When a transmission configuration record exists, its connection settings are added as
 * attributes. Every value goes through the prescribe service's Scrub before it is written.
 */
using System.Xml.Linq;
using cyviRix.FrameworkBO.Services.NCPDP;
using cyviRix.Prm.BusinessObject;
using Neo.Core;

namespace FrameworkBO.Util.NCPDPD
{
    public class V6R1PracticeDirectorySPINorsaviaXMLGenerator
    {
        private readonly IPrescribeService _prescribeService;

        public V6R1PracticeDirectorySPINorsaviaXMLGenerator()
        {
            _prescribeService = new PrescribeService();
        }

        /// <summary>
        /// Lets a caller supply the IPrescribeService that scrubs values instead of constructing a
        /// PrescribeService.
        /// </summary>
        public V6R1PracticeDirectorySPINorsaviaXMLGenerator(IPrescribeService prescribeService)
        {
            _prescribeService = prescribeService;
        }

        public XDocument GeneratePracticeDirectorySPIRequest(ObjectContext oc)
        {
            var doc = XDocument.Parse("<PracticeDirectorySPI/>");


            // The integration partner's TestMode decides which of the clearinghouse's two mailbox
            // names is written.
            var listIntegrationPartner = new ListIntegrationPartnerFactory(oc)
                .FindObject(SystemGuid.ListIntegrationPartnerSurescriptseRxServiceUid);
            var pharmacyClearinghouse = new ListPharmacyClearinghouseFactory(oc).FindObject(SystemGuid
                .PharmacyClearinghouseSureScriptsUid);
            var transmissonConfiguration = new TransmissionConfigurationFactory(oc).FindObject(SystemGuid
                .TransmissionConfigurationeRxOrganizationDirectoryUid);
            // The null-conditional leaves the customer number null when no
            // RegistrationCustomerNumber parameter exists, and that null is what Scrub receives.
            string registrationCustomerNumber = new ListProductParameterFactory(oc).FindFirst(
                "ParameterName = 'RegistrationCustomerNumber'")?.StringValue;

            // Comparing TestMode with == true treats a null flag like false, so the production
            // mailbox name is used unless test mode is set. XContainer.Add skips null content, so
            // with no transmission configuration record the TransmissionConfiguration element is
            // left out.
            doc.Root.Add(
                    new XAttribute("exportMajorVersion", "6"),
                    new XAttribute("exportMinorVersion", "2"),
                new XElement("CustomerNumber", _prescribeService.Scrub(registrationCustomerNumber)),
                new XElement("MailboxName", _prescribeService.Scrub(listIntegrationPartner.TestMode == true? pharmacyClearinghouse.QAMailboxName : pharmacyClearinghouse.ProductionMailboxName)),                
                new XElement("eRxVendorName",_prescribeService.Scrub(PrescribeService.eRxVendorName)),
                new XElement("eRxApplicationName",_prescribeService.Scrub(PrescribeService.eRxApplicationName)),
                new XElement("eRxAppVersion",_prescribeService.Scrub( PrescribeService.eRxAppVersion)),                
                  transmissonConfiguration == null ? null : new XElement("TransmissionConfiguration",
                    new XAttribute("TransmissionConfigurationUid", _prescribeService.Scrub(SystemGuid.TransmissionConfigurationeRxOrganizationDirectoryUid)),
                    new XAttribute("NorsaviaClientID", _prescribeService.Scrub((transmissonConfiguration).NorsaviaClientID)),
                    new XAttribute("NorsaviaMachineID", _prescribeService.Scrub((transmissonConfiguration).NorsaviaMachineID)),
                    new XAttribute("NorsaviaInboundConnectionID", _prescribeService.Scrub((transmissonConfiguration).NorsaviaInboundConnectionID)),
                    new XAttribute("NorsaviaOutboundConnectionID", _prescribeService.Scrub((transmissonConfiguration).NorsaviaOutboundConnectionID)),
                    new XAttribute("NorsaviaUsername", _prescribeService.Scrub((transmissonConfiguration).NorsaviaUsername)),
                    new XAttribute("NorsaviaPassword", _prescribeService.Scrub((transmissonConfiguration).NorsaviaPassword)))
            );

            return doc;
        }
    }
}
