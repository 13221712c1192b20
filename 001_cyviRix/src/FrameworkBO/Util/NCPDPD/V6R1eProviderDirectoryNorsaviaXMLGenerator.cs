/*
 * Builds an XML document that describes one provider directory record for an outbound eRx provider
 * directory request. The public method first looks up the transmission configuration, the first
 * practice settings record and the pharmacy clearinghouse entry through factories bound to the
 * record's Context. It then assembles a Results root holding one eRxPRVBRDOutbound element with
 * nested ProviderDirectory, PracticeSettings and TransmissionConfiguration children. Every
 * attribute value passes through the held IPrescribeService's Scrub before it is written, so that
 * service decides the final text of each field. Each call creates and returns a new document, and
 * the only state kept between calls is the service reference.
 */
using System;
using System.Xml.Linq;
using cyviRix.FrameworkBO.Services.NCPDP;
using cyviRix.Prm.BusinessObject;
using cyviRix.Prm.BusinessObject.NonEntityObjects.NCPDP.Script;

namespace FrameworkBO.Util.NCPDPD
{
    /// <summary>
    /// Turns a ProviderDirectory business object into the flat, attribute-only XML shape that
    /// downstream eRx processing reads.
    /// </summary>
    public class V6R1eProviderDirectoryNorsaviaXMLGenerator
    {
        /// <summary>
        /// Every attribute value goes through this service's Scrub overloads, which take Guid,
        /// string and other field types as they are passed here. The service is set once in a
        /// constructor and never replaced.
        /// </summary>
        private readonly IPrescribeService _prescribeService;

        /// <summary>
        /// Parameterless path: creates the concrete PrescribeService directly, so callers need not
        /// supply any dependency.
        /// </summary>
        public V6R1eProviderDirectoryNorsaviaXMLGenerator()
        {
            _prescribeService = new cyviRix.FrameworkBO.Services.NCPDP.PrescribeService();
        }

        /// <summary>
        /// Lets a caller supply a different IPrescribeService implementation. The value is stored
        /// as given, without a null check.
        /// </summary>
        public V6R1eProviderDirectoryNorsaviaXMLGenerator(IPrescribeService prescribeService)
        {
            _prescribeService = prescribeService;
        }

        /// <summary>
        /// requestType is copied into the outbound element's RequestType attribute. pd supplies
        /// both the field values and the Context for the three lookups. eRxPRVBRDOutboundUid
        /// identifies the outbound message. All lookups run before any XML is built, so a failing
        /// factory call leaves no partial document.
        /// </summary>
        public XDocument GenerateProviderDirectoryRequest(
            string requestType,
            cyviRix.Prm.BusinessObject.ProviderDirectory pd,
            Guid eRxPRVBRDOutboundUid)
        {
            // Parsing a fixed literal guarantees Root is a non-null Results element. Because of
            // this, the null-conditional Add further down always runs.
            var document = XDocument.Parse("<Results/>");

            // Looked up by a fixed system GUID rather than by anything on pd. If the lookup
            // returns null, the TransmissionConfiguration element is left out.
            var transmissionConfig = new TransmissionConfigurationFactory(pd.Context)
                .FindObject(SystemGuid.TransmissionConfigurationeRxProviderDirectoryUid);

            // Only the first practice settings record is used; any others are ignored. A null at
            // that index makes the PracticeSettings element disappear, because of the conditional
            // below.
            var practice = new PracticeSettingsFactory(pd.Context).FindAllObjects()[0];

            // The clearinghouse is looked up by a fixed system GUID. Its Name and
            // ClinicMailboxName feed the PharmacyClearinghouse and ClinicMailboxName attributes of
            // the outbound element.
            var pharmacyClearinghouse =
                new ListPharmacyClearinghouseFactory(pd.Context).FindObject(
                    SystemGuid.PharmacyClearinghouseSureScriptsUid);

            document.Root?.Add(
                new XAttribute("exportMajorVersion", "6"),
                new XAttribute("exportMinorVersion", "2"),
                new XElement("eRxPRVBRDOutbound",
                    new XAttribute("eRxPRVBRDOutboundUid", _prescribeService.Scrub(eRxPRVBRDOutboundUid)),
                    new XAttribute("MessageID", _prescribeService.Scrub(eRxPRVBRDOutboundUid.ToString("N"))),
                    new XAttribute("RelatesToMessageID", ""),
                    new XAttribute("MessageType",
                        _prescribeService.Scrub(SystemGuid.eRxMessageType_providerdirectory)),
                    new XAttribute("PharmacyClearinghouse", _prescribeService.Scrub(pharmacyClearinghouse.Name)),
                    new XAttribute("ClinicName", _prescribeService.Scrub(pd.ClinicName)),
                    new XAttribute("ClinicMailboxName",
                        _prescribeService.Scrub(pharmacyClearinghouse.ClinicMailboxName)),
                    new XAttribute("RequestType", _prescribeService.Scrub(requestType)),
                    new XAttribute("ProviderDirectoryUid", _prescribeService.Scrub(pd.ProviderDirectoryUid)),
                    new XAttribute("PharmacyUid", ""),
                    new XAttribute("ApprovalReasonCode", ""),
                    new XAttribute("ApprovalNote", ""),
                    new XAttribute("DenialReasonCode", ""),
                    new XAttribute("DenialReferenceNumber", ""),
                    new XAttribute("DenialReason", ""),

                    new XElement("ProviderDirectory",
                        new XAttribute("ProviderDirectoryUid", _prescribeService.Scrub(pd.ProviderDirectoryUid)),
                        new XAttribute("ProviderUid", _prescribeService.Scrub(pd.ProviderUid)),
                        new XAttribute("PortalID", _prescribeService.Scrub(pd.PortalID)),
                        new XAttribute("AccountID", _prescribeService.Scrub(pd.AccountID)),
                        new XAttribute("BackupPortalID", _prescribeService.Scrub(pd.BackupPortalID)),
                        new XAttribute("FaxPortalName", _prescribeService.Scrub(pd.FaxPortalName)),
                        new XAttribute("ServiceLevelXmlString", _prescribeService.Scrub(pd.ServiceLevelXmlString)),
                        new XAttribute("DefaultLocationServiceLevel",
                            _prescribeService.Scrub(pd.DefaultLocationServiceLevel)),
                        new XAttribute("ActiveStartTime", _prescribeService.Scrub(pd.ActiveStartTime)),
                        new XAttribute("ActiveEndTime", _prescribeService.Scrub(pd.ActiveEndTime)),
                        new XAttribute("Testflag", _prescribeService.Scrub(pd.Testflag)),
                        new XAttribute("SpecialtyTypeXmlString", _prescribeService.Scrub(pd.SpecialtyTypeXmlString)),
                        new XAttribute("InStoreNCPDPID", _prescribeService.Scrub(pd.InStoreNCPDPID)),
                        new XAttribute("SPI", _prescribeService.Scrub(pd.SPI)),
                        new XAttribute("FileID", _prescribeService.Scrub(pd.FileID)),
                        new XAttribute("StateLicenseNumber", _prescribeService.Scrub(pd.StateLicenseNumber)),
                        new XAttribute("MedicareNumber", _prescribeService.Scrub(pd.MedicareNumber)),
                        new XAttribute("MedicaidNumber", _prescribeService.Scrub(pd.MedicaidNumber)),
                        new XAttribute("DentistLicenseNumber", _prescribeService.Scrub(pd.DentistLicenseNumber)),
                        new XAttribute("UPIN", _prescribeService.Scrub(pd.UPIN)),
                        new XAttribute("PPONumber", _prescribeService.Scrub(pd.PPONumber)),
                        new XAttribute("DEANumber", _prescribeService.Scrub(pd.DEANumber)),
                        new XAttribute("SocialSecurity", _prescribeService.Scrub(pd.SocialSecurity)),
                        new XAttribute("NPI", _prescribeService.Scrub(pd.NPI)),
                        new XAttribute("PriorAuthorization", _prescribeService.Scrub(pd.PriorAuthorization)),
                        new XAttribute("MutuallyDefined", _prescribeService.Scrub(pd.MutuallyDefined)),
                        new XAttribute("ClinicName", _prescribeService.Scrub(pd.ClinicName)),
                        new XAttribute("LastName", _prescribeService.Scrub(pd.LastName)),
                        new XAttribute("FirstName", _prescribeService.Scrub(pd.FirstName)),
                        new XAttribute("MiddleName", _prescribeService.Scrub(pd.MiddleName)),
                        new XAttribute("Suffix", _prescribeService.Scrub(pd.Suffix)),
                        new XAttribute("Prefix", _prescribeService.Scrub(pd.Prefix)),
                        new XAttribute("SpecialtyQualifier", _prescribeService.Scrub(pd.SpecialtyQualifier)),
                        new XAttribute("SpecialtyCode", _prescribeService.Scrub(pd.SpecialtyCode)),
                        new XAttribute("Address.Address1", _prescribeService.Scrub(pd.Address.Address1)),
                        new XAttribute("Address.Address2", _prescribeService.Scrub(pd.Address.Address2)),
                        new XAttribute("Address.City", _prescribeService.Scrub(pd.Address.City)),
                        new XAttribute("Address.State", _prescribeService.Scrub(pd.Address.State)),
                        new XAttribute("Address.Zip", _prescribeService.Scrub(pd.Address.Zip)),
                        new XAttribute("Address.Country",
                            _prescribeService.Scrub(RxMessageCodes.SurescriptsCountryCode(pd.Address.Country, false))),
                        new XAttribute("Email", _prescribeService.Scrub(pd.Email)),
                        new XAttribute("Phone1.PhoneNumber", _prescribeService.Scrub(pd.Phone1.PhoneNumber)),
                        new XAttribute("Phone1.PhoneType", _prescribeService.Scrub(pd.Phone1.PhoneType)),
                        new XAttribute("Phone2.PhoneNumber", _prescribeService.Scrub(pd.Phone2.PhoneNumber)),
                        new XAttribute("Phone2.PhoneType", _prescribeService.Scrub(pd.Phone2.PhoneType)),
                        new XAttribute("Phone3.PhoneNumber", _prescribeService.Scrub(pd.Phone3.PhoneNumber)),
                        new XAttribute("Phone3.PhoneType", _prescribeService.Scrub(pd.Phone3.PhoneType)),
                        new XAttribute("Phone4.PhoneNumber", _prescribeService.Scrub(pd.Phone4.PhoneNumber)),
                        new XAttribute("Phone4.PhoneType", _prescribeService.Scrub(pd.Phone4.PhoneType)),
                        new XAttribute("Phone5.PhoneNumber", _prescribeService.Scrub(pd.Phone5.PhoneNumber)),
                        new XAttribute("Phone5.PhoneType", _prescribeService.Scrub(pd.Phone5.PhoneType)),
                        new XAttribute("Phone6.PhoneNumber", _prescribeService.Scrub(pd.Phone6.PhoneNumber)),
                        new XAttribute("Phone6.PhoneType", _prescribeService.Scrub(pd.Phone6.PhoneType)),
                        new XAttribute("Phone7.PhoneNumber", _prescribeService.Scrub(pd.Phone7.PhoneNumber)),
                        new XAttribute("Phone7.PhoneType", _prescribeService.Scrub(pd.Phone7.PhoneType)),
                        new XAttribute("Phone8.PhoneNumber", _prescribeService.Scrub(pd.Phone8.PhoneNumber)),
                        new XAttribute("Phone8.PhoneType", _prescribeService.Scrub(pd.Phone8.PhoneType)),
                        new XAttribute("DEAAuthorizingName", _prescribeService.Scrub(pd.DEAAuthorizingName)),
                        new XAttribute("DirectAddress", _prescribeService.Scrub(pd.DirectAddress)),
                        new XAttribute("OrganizationID", _prescribeService.Scrub(pd.OrganizationID)),
                        new XAttribute("HIN", _prescribeService.Scrub(pd.HIN)),
                        new XAttribute("CertificateToPrescribe",
                            _prescribeService.Scrub(pd.CertificateToPrescribe)),
                        new XAttribute("Data2000WaiverID", _prescribeService.Scrub(pd.Data2000WaiverID)),
                        new XAttribute("REMSHealthcareProviderEnrollmentID",
                            _prescribeService.Scrub(pd.REMSHealthcareProviderEnrollmentID)),
                        new XAttribute("StateControlSubstanceNumber",
                            _prescribeService.Scrub(pd.StateControlSubstanceNumber)),
                        new XAttribute("Veterinarian", _prescribeService.Scrub(string.Empty)),
                        new XAttribute("UseCases", _prescribeService.Scrub(string.Empty)),
                        new XAttribute("eRxVendorName",
                            _prescribeService.Scrub(PrescribeService.eRxVendorName)),
                        new XAttribute("eRxApplicationName",
                            _prescribeService.Scrub(PrescribeService.eRxApplicationName)),
                        new XAttribute("eRxAppVersion", _prescribeService.Scrub(PrescribeService.eRxAppVersion))
                    ),
                    practice == null
                        ? null
                        : new XElement("PracticeSettings",
                            new XAttribute("PracticeSettingsUid",
                                _prescribeService.Scrub(practice.PracticeSettingsUid)),
                            new XAttribute("Practice", _prescribeService.Scrub(practice.Name)),
                            new XAttribute("Address1", _prescribeService.Scrub(practice.MainAddress.Address1)),
                            new XAttribute("Address2", _prescribeService.Scrub(practice.MainAddress.Address2)),
                            new XAttribute("City", _prescribeService.Scrub(practice.MainAddress.City)),
                            new XAttribute("State", _prescribeService.Scrub(practice.MainAddress.State)),
                            new XAttribute("Zip", _prescribeService.Scrub(practice.MainAddress.Zip)),
                            new XAttribute("Country",
                                _prescribeService.Scrub(
                                    RxMessageCodes.SurescriptsCountryCode(practice.MainAddress.Country, false))),
                            new XAttribute("Phone", _prescribeService.Scrub(practice.MainPhone.PhoneNumber)),
                            new XAttribute("PhoneType", _prescribeService.Scrub(practice.MainPhone.PhoneType))
                        ),
                    transmissionConfig == null
                        ? null
                        : new XElement("TransmissionConfiguration",
                            new XAttribute("TransmissionConfigurationUid",
                                _prescribeService.Scrub(SystemGuid
                                    .TransmissionConfigurationeRxProviderDirectoryUid)),
                            new XAttribute("NorsaviaClientID",
                                _prescribeService.Scrub(transmissionConfig.NorsaviaClientID)),
                            new XAttribute("NorsaviaMachineID",
                                _prescribeService.Scrub(transmissionConfig.NorsaviaMachineID)),
                            new XAttribute("NorsaviaInboundConnectionID",
                                _prescribeService.Scrub(transmissionConfig.NorsaviaInboundConnectionID)),
                            new XAttribute("NorsaviaOutboundConnectionID",
                                _prescribeService.Scrub(transmissionConfig.NorsaviaOutboundConnectionID)),
                            new XAttribute("NorsaviaUsername",
                                _prescribeService.Scrub(transmissionConfig.NorsaviaUsername)),
                            new XAttribute("NorsaviaPassword",
                                _prescribeService.Scrub(transmissionConfig.NorsaviaPassword)))));

            // The caller receives the in-memory XDocument. No serialization or sending happens
            // here.
            return document;
        }
    }
}
