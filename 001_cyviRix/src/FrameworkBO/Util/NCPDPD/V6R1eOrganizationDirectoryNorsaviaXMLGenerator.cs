/*
 * Builds an XML request document describing one organization directory entry for outbound
 * electronic prescribing, in a single LINQ to XML expression. The generator holds one prescribe
 * service, either created by default or supplied by the caller, and passes almost every outgoing
 * attribute value through its Scrub method. GenerateOrganizationDirectoryRequest uses the entry's
 * own context to look up a transmission configuration, the first practice settings record and a
 * clearinghouse record. It then nests the entry's fields, the practice details and the connection
 * settings under one eRxPRVBRDOutbound element. The document is only returned; nothing here stores
 * or sends it.
 */
using System;
using cyviRix.FrameworkBO.Services.NCPDP;
using cyviRix.Prm.BusinessObject;
using cyviRix.Prm.BusinessObject.NonEntityObjects.NCPDP.Script;
using Neo.Core;
using System.Xml.Linq;

namespace FrameworkBO.Util.NCPDPD
{
    /// <summary>
    /// Summary description for V6R1eOrganizationDirectoryNorsaviaXMLGenerator.
    /// </summary>
    public class V6R1eOrganizationDirectoryNorsaviaXMLGenerator
    {
        #region Private members

        /// <summary>
        /// Service whose Scrub method filters almost every attribute value written into the
        /// request. It is set once by a constructor and reused for every call, so all generated
        /// documents share the same scrubbing behavior.
        /// </summary>
        private readonly IPrescribeService _prescribeService;

        #endregion

        #region Constructors

        /// <summary>
        /// The default constructor
        ///  </summary>
        public V6R1eOrganizationDirectoryNorsaviaXMLGenerator()
        {
            // Without an injected service the generator creates its own PrescribeService. The
            // static vendor, application and version values written later are read from
            // PrescribeService directly, whichever instance is used here.
            _prescribeService = new PrescribeService();
        }

        /// <summary>
        /// The constructor that accepts a prescribe service instance
        /// to be used for scrubbing operations
        /// </summary>
        /// <param name="prescribeService"></param>
        public V6R1eOrganizationDirectoryNorsaviaXMLGenerator(IPrescribeService prescribeService)
        {
            // The supplied instance is stored as given and used for every Scrub call. This lets a
            // caller substitute its own scrubbing, since the generator depends only on the
            // IPrescribeService interface.
            _prescribeService = prescribeService;
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Generate an eRxPRVRequest XML document
        /// </summary>
        /// <param name="requestType"></param>
        /// <param name="od"></param>
        /// <param name="eRxPRVBRDOutboundUid"></param>
        /// <returns></returns>
        public XDocument GenerateOrganizationDirectoryRequest(string requestType, OrganizationDirectory od, Guid eRxPRVBRDOutboundUid)
        {
            // Parsing "<Results/>" yields a document whose Root is an empty Results element. The
            // version attributes (6 and 2) and the single eRxPRVBRDOutbound child are then added
            // to that root in one Add call. Most values pass through Scrub before becoming
            // attribute text. The exceptions are RelatesToMessageID and the five approval and
            // denial attributes, which are written as literal empty strings. HIN, UPIN,
            // FacilityID, IHEID and ParticipantID instead send string.Empty through Scrub.
            // MessageID is the outbound uid in "N" format, meaning 32 hex digits with no hyphens
            // or braces.
            XDocument xmlResult = XDocument.Parse("<Results/>");

            // The configuration is found by the same system uid that is later written as
            // MessageType and TransmissionConfigurationUid, so the three values always agree. If
            // the lookup returns null, the conditional below yields null content. LINQ to XML
            // ignores null content, so the TransmissionConfiguration element is simply left out
            // rather than emitted empty.
            TransmissionConfiguration xmlConfig = new TransmissionConfigurationFactory(od.Context).FindObject(SystemGuid.TransmissionConfigurationeRxOrganizationDirectoryUid);
            // Only the first record returned by FindAllObjects is used for the practice details.
            // The PracticeSettings element is emitted only when that reference is non-null.
            // Otherwise null is passed as content and skipped, as with the configuration.
            PracticeSettings ps = new PracticeSettingsFactory(od.Context).FindAllObjects()[0];
            // The clearinghouse record is fetched by a fixed system uid. Its Name, ClinicName and
            // ClinicMailboxName fill the PharmacyClearinghouse, ClinicName and ClinicMailboxName
            // header attributes. Unlike the practice settings and configuration, this record is
            // used without a null check. All three lookups share od.Context, so they read from the
            // same context as the directory entry being exported. Inside the OrganizationDirectory
            // element, OrganizationID is the one field that is checked with IsDBNullValue first.
            // When the column holds a database null, Scrub receives null instead of the property
            // value. Both the entry address and the practice address map their country through
            // RxMessageCodes.SurescriptsCountryCode with false as the second argument before
            // scrubbing. The eight phone slots are written as numbered attribute pairs, and each
            // slot object is dereferenced without a check.
            ListPharmacyClearinghouse plc = new ListPharmacyClearinghouseFactory(od.Context).FindObject(SystemGuid.PharmacyClearinghouseSureScriptsUid);

            // Build eRxPRVRequest object
            xmlResult.Root.Add(new XAttribute("exportMajorVersion", "6"),
                               new XAttribute("exportMinorVersion", "2"),
                                new XElement("eRxPRVBRDOutbound",
                                    new XAttribute("eRxPRVBRDOutboundUid", _prescribeService.Scrub(eRxPRVBRDOutboundUid)),
                                    new XAttribute("MessageID", _prescribeService.Scrub(eRxPRVBRDOutboundUid.ToString("N"))),
                                    new XAttribute("RelatesToMessageID", ""),
                                    new XAttribute("MessageType", _prescribeService.Scrub(SystemGuid.TransmissionConfigurationeRxOrganizationDirectoryUid)),
                                    new XAttribute("PharmacyClearinghouse", _prescribeService.Scrub(plc.Name)),
                                    new XAttribute("ClinicName", _prescribeService.Scrub(plc.ClinicName)),
                                    new XAttribute("ClinicMailboxName", _prescribeService.Scrub(plc.ClinicMailboxName)),
                                    new XAttribute("RequestType", _prescribeService.Scrub(requestType)),
                                    new XAttribute("OrganizationDirectoryUid", _prescribeService.Scrub(od.OrganizationDirectoryUid)),
                                    new XAttribute("ApprovalReasonCode", ""),
                                    new XAttribute("ApprovalNote", ""),
                                    new XAttribute("DenialReasonCode", ""),
                                    new XAttribute("DenialReferenceNumber", ""),
                                    new XAttribute("DenialReason", ""),
                                    new XElement("OrganizationDirectory",
                                        new XAttribute("OrganizationDirectoryUid", _prescribeService.Scrub(od.OrganizationDirectoryUid)),
                                        new XAttribute("IntegrationPartnerUid", _prescribeService.Scrub(od.IntegrationPartnerUid)),
                                        new XAttribute("ServiceSiteUid", _prescribeService.Scrub(od.ServiceSiteUid)),
                                        new XAttribute("OrganizationName", _prescribeService.Scrub(od.OrganizationName)),
                                        new XAttribute("OrganizationType", _prescribeService.Scrub(od.OrganizationType)),
                                        new XAttribute("OrganizationID", _prescribeService.Scrub(od.IsDBNullValue("OrganizationID") ? null : od.OrganizationID)),
                                        new XAttribute("ParentOrganizationID", _prescribeService.Scrub(od.ParentOrganizationID)),
                                        new XAttribute("Address.Address1", _prescribeService.Scrub(od.Address.Address1)),
                                        new XAttribute("Address.Address2", _prescribeService.Scrub(od.Address.Address2)),
                                        new XAttribute("Address.City", _prescribeService.Scrub(od.Address.City)),
                                        new XAttribute("Address.State", _prescribeService.Scrub(od.Address.State)),
                                        new XAttribute("Address.Zip", _prescribeService.Scrub(od.Address.Zip)),
                                        new XAttribute("Address.Country", _prescribeService.Scrub(RxMessageCodes.SurescriptsCountryCode(od.Address.Country, false))),
                                        new XAttribute("Email", _prescribeService.Scrub(od.Email)),
                                        new XAttribute("Phone1.PhoneNumber", _prescribeService.Scrub(od.Phone1.PhoneNumber)),
                                        new XAttribute("Phone1.PhoneType", _prescribeService.Scrub(od.Phone1.PhoneType)),
                                        new XAttribute("Phone2.PhoneNumber", _prescribeService.Scrub(od.Phone2.PhoneNumber)),
                                        new XAttribute("Phone2.PhoneType", _prescribeService.Scrub(od.Phone2.PhoneType)),
                                        new XAttribute("Phone3.PhoneNumber", _prescribeService.Scrub(od.Phone3.PhoneNumber)),
                                        new XAttribute("Phone3.PhoneType", _prescribeService.Scrub(od.Phone3.PhoneType)),
                                        new XAttribute("Phone4.PhoneNumber", _prescribeService.Scrub(od.Phone4.PhoneNumber)),
                                        new XAttribute("Phone4.PhoneType", _prescribeService.Scrub(od.Phone4.PhoneType)),
                                        new XAttribute("Phone5.PhoneNumber", _prescribeService.Scrub(od.Phone5.PhoneNumber)),
                                        new XAttribute("Phone5.PhoneType", _prescribeService.Scrub(od.Phone5.PhoneType)),
                                        new XAttribute("Phone6.PhoneNumber", _prescribeService.Scrub(od.Phone6.PhoneNumber)),
                                        new XAttribute("Phone6.PhoneType", _prescribeService.Scrub(od.Phone6.PhoneType)),
                                        new XAttribute("Phone7.PhoneNumber", _prescribeService.Scrub(od.Phone7.PhoneNumber)),
                                        new XAttribute("Phone7.PhoneType", _prescribeService.Scrub(od.Phone7.PhoneType)),
                                        new XAttribute("Phone8.PhoneNumber", _prescribeService.Scrub(od.Phone8.PhoneNumber)),
                                        new XAttribute("Phone8.PhoneType", _prescribeService.Scrub(od.Phone8.PhoneType)),
                                        new XAttribute("ActiveStartTime", _prescribeService.Scrub(od.ActiveStartTime)),
                                        new XAttribute("ActiveEndTime", _prescribeService.Scrub(od.ActiveEndTime)),
                                        new XAttribute("ServiceLevelXmlString", _prescribeService.Scrub(od.ServiceLevelXmlString)),
                                        new XAttribute("SpecialtyTypeXmlString", _prescribeService.Scrub(od.SpecialtyTypeXmlString)),
                                        new XAttribute("DirectAddress", _prescribeService.Scrub(od.DirectAddress)),
                                        new XAttribute("NPI", _prescribeService.Scrub(od.NPI)),
                                        new XAttribute("DefaultLocationServiceLevel", _prescribeService.Scrub(od.DefaultLocationServiceLevel)),
                                        new XAttribute("Testflag", _prescribeService.Scrub(od.Testflag)),
                                        new XAttribute("NCPDPID", _prescribeService.Scrub(od.NCPDPID)),
                                        new XAttribute("StoreNumber", _prescribeService.Scrub(od.StoreNumber)),
                                        new XAttribute("CrossStreet", _prescribeService.Scrub(od.CrossStreet)),
                                        new XAttribute("FileID", _prescribeService.Scrub(od.FileID)),
                                        new XAttribute("StateLicenseNumber", _prescribeService.Scrub(od.StateLicenseNumber)),
                                        new XAttribute("MedicareNumber", _prescribeService.Scrub(od.MedicareNumber)),
                                        new XAttribute("MedicaidNumber", _prescribeService.Scrub(od.MedicaidNumber)),
                                        new XAttribute("PPONumber", _prescribeService.Scrub(od.PPONumber)),
                                        new XAttribute("PayerID", _prescribeService.Scrub(od.PayerID)),
                                        new XAttribute("BINLocationNumber", _prescribeService.Scrub(od.BINLocationNumber)),
                                        new XAttribute("DEANumber", _prescribeService.Scrub(od.DEANumber)),
                                        new XAttribute("HIN", _prescribeService.Scrub(string.Empty)),
                                        new XAttribute("SecondaryCoverage", _prescribeService.Scrub(od.SecondaryCoverage)),
                                        new XAttribute("NAICCode", _prescribeService.Scrub(od.NAICCode)),
                                        new XAttribute("PromotionNumber", _prescribeService.Scrub(od.PromotionNumber)),
                                        new XAttribute("SocialSecurity", _prescribeService.Scrub(od.SocialSecurity)),
                                        new XAttribute("PriorAuthorization", _prescribeService.Scrub(od.PriorAuthorization)),
                                        new XAttribute("MutuallyDefined", _prescribeService.Scrub(od.MutuallyDefined)),
                                        new XAttribute("UseCases", _prescribeService.Scrub(od.UseCases)),
                                        new XAttribute("InStoreNCPDPID", _prescribeService.Scrub(od.InStoreNCPDPID)),
                                        new XAttribute("UPIN", _prescribeService.Scrub(string.Empty)),
                                        new XAttribute("FacilityID", _prescribeService.Scrub(string.Empty)),
                                        new XAttribute("IHEID", _prescribeService.Scrub(string.Empty)),
                                        new XAttribute("ParticipantID", _prescribeService.Scrub(string.Empty)),
                                        new XAttribute("eRxVendorName", _prescribeService.Scrub(PrescribeService.eRxVendorName)),
                                        new XAttribute("eRxApplicationName", _prescribeService.Scrub(PrescribeService.eRxApplicationName)),
                                        new XAttribute("eRxAppVersion", _prescribeService.Scrub(PrescribeService.eRxAppVersion))
                                    ),
                                    ps != null ?
                                    new XElement("PracticeSettings",
                                        new XAttribute("PracticeSettingsUid", _prescribeService.Scrub(ps.PracticeSettingsUid)),
                                        new XAttribute("Practice", _prescribeService.Scrub(ps.Name)),
                                        new XAttribute("Address1", _prescribeService.Scrub(ps.MainAddress.Address1)),
                                        new XAttribute("Address2", _prescribeService.Scrub(ps.MainAddress.Address2)),
                                        new XAttribute("City", _prescribeService.Scrub(ps.MainAddress.City)),
                                        new XAttribute("State", _prescribeService.Scrub(ps.MainAddress.State)),
                                        new XAttribute("Zip", _prescribeService.Scrub(ps.MainAddress.Zip)),
                                        new XAttribute("Country", _prescribeService.Scrub(RxMessageCodes.SurescriptsCountryCode(ps.MainAddress.Country, false))),
                                        new XAttribute("Phone", _prescribeService.Scrub(ps.MainPhone.PhoneNumber)),
                                        new XAttribute("PhoneType", _prescribeService.Scrub(ps.MainPhone.PhoneType)))
                                    : null,
                                    xmlConfig != null ?
                                    new XElement("TransmissionConfiguration",
                                        new XAttribute("TransmissionConfigurationUid", _prescribeService.Scrub(SystemGuid.TransmissionConfigurationeRxOrganizationDirectoryUid)),
                                        new XAttribute("NorsaviaClientID", _prescribeService.Scrub(xmlConfig.NorsaviaClientID)),
                                        new XAttribute("NorsaviaMachineID", _prescribeService.Scrub(xmlConfig.NorsaviaMachineID)),
                                        new XAttribute("NorsaviaInboundConnectionID", _prescribeService.Scrub(xmlConfig.NorsaviaInboundConnectionID)),
                                        new XAttribute("NorsaviaOutboundConnectionID", _prescribeService.Scrub(xmlConfig.NorsaviaOutboundConnectionID)),
                                        new XAttribute("NorsaviaUsername", _prescribeService.Scrub(xmlConfig.NorsaviaUsername)),
                                        new XAttribute("NorsaviaPassword", _prescribeService.Scrub(xmlConfig.NorsaviaPassword)))
                                    : null
                                )
                             );

            // The caller receives a document rooted at Results. It holds one eRxPRVBRDOutbound
            // element containing OrganizationDirectory, followed by PracticeSettings and
            // TransmissionConfiguration when their lookups succeeded. Child order follows the
            // argument order of the constructor call, so consumers that read elements by position
            // see OrganizationDirectory first.
            return xmlResult;
        }
        #endregion
    }
}
