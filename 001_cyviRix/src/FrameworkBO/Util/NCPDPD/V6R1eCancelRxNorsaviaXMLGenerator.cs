/*
 * Builds an XML document that describes the cancellation of one patient medication order, with the
 * message type "CANRX" and export version 6.1 stamped on the root. The one public method first
 * loads every related record it needs through factories bound to the medication's own context.
 * These are the pharmacy and its master pharmacy, the clearinghouse, the provider and supervising
 * provider with their directory entries, the submitting person, the service site, practice
 * settings, the cancel transmission configuration and the patient's latest eligibility row. It
 * then builds the whole tree in a single nested expression. Values pass through the injected
 * IPrescribeService's Scrub before becoming attributes, and a section is left out when its source
 * uid is empty or its record is not found. The only instance state is that service, so one
 * instance can build documents one after another.
 */
using System.Xml.Linq;
using cyviRix.FrameworkBO.Services.NCPDP;
using cyviRix.Prm.BusinessObject;
using cyviRix.Prm.BusinessObject.NonEntityObjects.NCPDP.Script;
using Neo.Core;
using Neo.Core.Qualifiers;
using System;
using System.Data;
using System.Linq;

namespace FrameworkBO.Util.NCPDPD
{
    /// <summary>
    /// Turns a RelPatientMedication into the XML tree for a cancel request. It does no sending,
    /// saving or validation of its own; the caller decides what to do with the returned XDocument.
    /// </summary>
    public class V6R1eCancelRxNorsaviaXMLGenerator
    {
        /// <summary>
        /// Supplies the Scrub conversion applied to attribute values and the HasFreeFormTextInSig
        /// test used for the SIG detail suppress flags. It is set once in a constructor and never
        /// replaced, so every document this instance builds goes through the same implementation.
        /// </summary>
        private readonly IPrescribeService _prescribeService;

        /// <summary>
        /// Default constructor that creates a concrete PrescribeService directly, for callers that
        /// have no service of their own to supply.
        /// </summary>
        public V6R1eCancelRxNorsaviaXMLGenerator()
        {
            _prescribeService = new PrescribeService(); 
        }

        /// <summary>
        /// Lets the caller choose which IPrescribeService implementation does the scrubbing and the
        /// free-form test. The argument is stored exactly as given.
        /// </summary>
        public V6R1eCancelRxNorsaviaXMLGenerator(IPrescribeService prescribeService)
        {
            _prescribeService = prescribeService;
        }

        /// <summary>
        /// Generates a Surescripts NCPDP v6.1 CancelRx Message
        /// </summary>
        /// <param name="rpm">RelPatientMedication</param>
        /// <returns>XDocument</returns>
        public XDocument GenerateCancelRxRequest(RelPatientMedication rpm)
        {
            // Starts from an empty root element named Results. Every section below is attached to
            // this root in the single Add call that follows, so the root ends up with two version
            // attributes and one child element named after the RelPatientMedication table.
            XDocument doc = XDocument.Parse("<Results/>");

            // The pharmacy is looked up only when the order carries a pharmacy uid. The record
            // itself is never written out; it serves only to reach the master pharmacy. The
            // Pharmacy element's own PharmacyUid attribute is read straight from DataXML instead.
            var pharmacy = rpm.DataXML.PharmacyUid != Guid.Empty ? new ListPharmacyFactory(rpm.Context).FindObject(rpm.DataXML.PharmacyUid) : null;
            // This master pharmacy supplies nearly every field of the Pharmacy element: address,
            // eight phone slots with SMS flags, identifiers and version. If the local pharmacy is
            // missing or has no master uid, this stays null and the whole Pharmacy element is
            // omitted, even though DataXML named a pharmacy.
            var masterPharmacy = pharmacy != null && pharmacy.MasterPharmacyUid != Guid.Empty ? new MasterPharmacyFactory(rpm.Context).FindObject(pharmacy.MasterPharmacyUid) : null;
            // Clearinghouse name and ExternalID are read with the null-conditional operator on the
            // root element, so they come out as Scrub(null) when no clearinghouse is set or found.
            // The clearinghouse uid attribute is always written from DataXML regardless.
            var pharmacyClearinghouse = rpm.DataXML.PharmacyClearinghouseUid != Guid.Empty ? new ListPharmacyClearinghouseFactory(rpm.Context).FindObject(rpm.DataXML.PharmacyClearinghouseUid) : null;
            // The prescribing provider, used both for the Provider element (person name, address,
            // four phones, NPI, DEA and other identifiers) and as input to the directory lookup on
            // the next line.
            var provider = rpm.DataXML.ProviderUid != Guid.Empty ? new ProviderFactory(rpm.Context).FindObject(rpm.DataXML.ProviderUid) : null;
            // The provider's directory entry is resolved for the order's service site, so the same
            // provider can yield different directory data at different sites. This lookup is
            // guarded by the provider uid, not by the provider record having been found.
            var providerDirectory = rpm.DataXML.ProviderUid != Guid.Empty ? ProviderDirectory.GetProviderDirectory(provider, rpm.DataXML.ServiceSiteUid) : null;
            // The supervising provider is loaded with the same factory as the prescriber. It feeds
            // a separate SupervisingProvider element that has the same attribute layout as
            // Provider.
            var supervisingProvider = rpm.DataXML.SupervisingProviderUid != Guid.Empty ? new ProviderFactory(rpm.Context).FindObject(rpm.DataXML.SupervisingProviderUid) : null;
            // Directory entry for the supervising provider at the same service site. It fills the
            // SupervisingProviderDirectory element, which mirrors the prescriber's directory
            // element field for field but under a fixed element name.
            var supervisingProviderDirectory = rpm.DataXML.SupervisingProviderUid != Guid.Empty ? ProviderDirectory.GetProviderDirectory(supervisingProvider, rpm.DataXML.ServiceSiteUid) : null;
            // The submitter is loaded as a plain person only when SubmitByUid is set and differs
            // from the prescriber. For example, if a provider submits their own order, this stays
            // null and no AuthorizingPrescriberAgent element appears. The root's
            // AuthorizingPrescriberAgentUid attribute still carries SubmitByUid in every case.
            var authorityPrescriber = (rpm.DataXML.SubmitByUid != Guid.Empty && rpm.DataXML.SubmitByUid != rpm.DataXML.ProviderUid) ? new PersonFactory(rpm.Context).FindObject(rpm.DataXML.SubmitByUid) : null;
            // Service site record for the order. It supplies only the ServiceSite element's
            // address and four phones; its uid is also what both directory lookups above were
            // keyed on.
            var serviceSite = rpm.DataXML.ServiceSiteUid != Guid.Empty ? new ListServiceSiteFactory(rpm.Context).FindObject(rpm.DataXML.ServiceSiteUid) : null;
            // The transmission configuration is fetched by the fixed cancel-rx message type key
            // rather than by anything on the order. That same key is written again as the
            // configuration uid and as the root's eRxMessageTypeUid, so all three always agree.
            var transmitConfiguration = new TransmissionConfigurationFactory(rpm.Context).FindObject(SystemGuid.eRxWSMessageType_cancel_rx);

            //Want the patient's active eligibility
            var eligQualifier = new DynamicQualifier();
            // Limits candidate eligibility rows to those belonging to this medication's patient,
            // matched on PatientUid.
            eligQualifier.AppendCondition(PatienteRxEligibility.MetaData.PatientUid, rpm.PatientUid);
            // Sorts the candidates by LastDownloadedDateTime, newest first. The choice therefore
            // rests on download time alone; effective and expiration dates play no part in the
            // query.
            var eligSpec = new FetchSpecification<PatienteRxEligibility>(rpm.Context) { Qualifier = eligQualifier.Qualifer, SortOrderings = new PropertyComparer[] { new PropertyComparer(PatienteRxEligibility.DatabaseMetaData.LastDownloadedDateTime, SortDirection.Descending) } };
            // Takes the most recently downloaded row, or nothing if the patient has none. The
            // result is nested inside the Patient element. It is separate from the eligibility row
            // linked to the MedicationSIG, which is nested under that element instead. Both share
            // one element name, so readers tell them apart by parent.
            var patRxElig = new PatienteRxEligibilityFactory(rpm.Context).FindFirst(eligSpec);

            //Get Clinic Settings
            var practiceSettings = new PracticeSettingsFactory(rpm.Context).FindAllObjects()[0];

            // Picks up the SIG's as-needed reason, or null when the medication has no SIG uid.
            // Later it is read only through reason?.Name and reason?.SnomedConceptID, so a missing
            // reason gives Scrub(null) for both PRN attributes instead of a failure.
            var reason = (rpm != null && rpm.MedicationSIGUid != Guid.Empty) ? ((MedicationSIG)rpm.MedicationSIG).MedicationPRNReason : null;

            // LINQ to XML ignores null content and adds the items of an IEnumerable one by one, so
            // each "condition ? element : null" simply drops absent sections and the two
            // List<XElement> values become sibling children. Diagnoses skip inactive rows and
            // follow DisplayOrder; SIG details follow DisplayOrder without filtering.
            // DosageSuppress and FrequencySuppress both come from the same HasFreeFormTextInSig
            // result. DosesPerDay is trimmed only when its nullable form is set. CancelledDate is
            // today's UTC date written as eight digits, year then month then day. Phone attribute
            // names are the column name with a slot digit appended, giving slots 1 to 4 or 1 to 8.
            doc.Root.Add(new XAttribute("exportMajorVersion", "6"),
                                 new XAttribute("exportMinorVersion", "1"),

                                 //RelPatientMedication
                                 new XElement(RelPatientMedication.DatabaseMetaData.DbTableName,
                                              new XAttribute(RelPatientMedication.DatabaseMetaData.RelPatientMedicationUid, _prescribeService.Scrub(rpm.RelPatientMedicationUid)),
                                              new XAttribute(RelPatientMedication.DatabaseMetaData.RxReferenceNumber, _prescribeService.Scrub(rpm.DataXML.RxReferenceNumber)),
                                              new XAttribute(RelPatientMedication.DatabaseMetaData.eRxOutboundUid, _prescribeService.Scrub(rpm.DataXML.TransmissionInfo.OrderUid)),
                                              new XAttribute(RelPatientMedication.DatabaseMetaData.eRxMessageTypeUid, _prescribeService.Scrub(SystemGuid.eRxWSMessageType_cancel_rx)),
                                              new XAttribute(RelPatientMedication.DatabaseMetaData.AuthorizingPrescriberAgentUid, _prescribeService.Scrub(rpm.DataXML.SubmitByUid)),
                                              new XAttribute(RelPatientMedication.DatabaseMetaData.MessageType, _prescribeService.Scrub("CANRX")),

                                              new XAttribute(RelPatientMedication.DatabaseMetaData.PharmacyClearinghouseUid, _prescribeService.Scrub(rpm.DataXML.PharmacyClearinghouseUid)),
                                              new XAttribute(RelPatientMedication.DatabaseMetaData.PharmacyClearinghouse, _prescribeService.Scrub(pharmacyClearinghouse?.Name)),
                                              new XAttribute(RelPatientMedication.DatabaseMetaData.PharmacyClearinghouseExternalID, _prescribeService.Scrub(pharmacyClearinghouse?.ExternalID)),

                                              new XAttribute(RelPatientMedication.DatabaseMetaData.RelatesToMessageID, _prescribeService.Scrub(rpm.DataXML.RelatesToMessageID)),

                                              new XAttribute(RelPatientMedication.MetaData.OrderDate, _prescribeService.Scrub(rpm.DataXML.TransmissionInfo.OrderDateTime)),
                                              new XAttribute(RelPatientMedication.MetaData.OrderNumber, _prescribeService.Scrub(rpm.DataXML.TransmissionInfo.OrderID)),
                                              new XAttribute(RelPatientMedication.MetaData.eRxVendorName, _prescribeService.Scrub(PrescribeService.eRxVendorName)),
                                              new XAttribute(RelPatientMedication.MetaData.eRxApplicationName, _prescribeService.Scrub(PrescribeService.eRxApplicationName)),
                                              new XAttribute(RelPatientMedication.MetaData.eRxAppVersion, _prescribeService.Scrub(PrescribeService.eRxAppVersion)),
                                 
                                              //MedicationSIG
                                              rpm?.MedicationSIGUid != Guid.Empty ? new XElement("MedicationSIG",
                                                                                       new XAttribute(MedicationSIG.DatabaseMetaData.MedicationSIGUid, _prescribeService.Scrub(rpm.MedicationSIGUid)),
                                                                                       new XAttribute(MedicationSIG.DatabaseMetaData.PatienteRxEligibilityUid, _prescribeService.Scrub(rpm.MedicationSIG.PatienteRxEligibilityUid)),
                                                                                       new XAttribute(MedicationSIG.DatabaseMetaData.SupervisingProviderUid, _prescribeService.Scrub(rpm.MedicationSIG.SupervisingProviderUid)),
                                                                                       new XAttribute(MedicationSIG.DatabaseMetaData.SupervisingProviderDirectoryUid, _prescribeService.Scrub(rpm.MedicationSIG.SupervisingProviderDirectoryUid)),

                                                                                       new XAttribute(MedicationSIG.DatabaseMetaData.AuthorCode, _prescribeService.Scrub(rpm.MedicationSIG.AuthorCode)),
                                                                                       new XAttribute(MedicationSIG.MetaData.Name, rpm.MedicationSIG.Name),
                                                                                       new XAttribute(MedicationSIG.DatabaseMetaData.FDB_GCN_SEQNO, _prescribeService.Scrub(rpm.MedicationSIG.FDB_GCN_SEQNONull)),
                                                                                       new XAttribute(MedicationSIG.DatabaseMetaData.Route, _prescribeService.Scrub(rpm.MedicationSIG.Route)),
                                                                                       new XAttribute(MedicationSIG.DatabaseMetaData.SIGQuantityUnitOfMeasure, _prescribeService.Scrub(rpm.MedicationSIG.SIGQuantityUnitOfMeasure?.Code)),
                                                                                       new XAttribute(MedicationSIG.DatabaseMetaData.DispenseAsWritten, _prescribeService.Scrub(rpm.MedicationSIG.DispenseAsWritten)),
                                                                                       new XAttribute(MedicationSIG.DatabaseMetaData.RefillQuantity, _prescribeService.Scrub(rpm.MedicationSIG.RefillQuantityNull)),
                                                                                       new XAttribute(MedicationSIG.DatabaseMetaData.FDB_MEDID, _prescribeService.Scrub(rpm.MedicationSIG.FDB_MEDID)),
                                                                                       new XAttribute(MedicationSIG.DatabaseMetaData.NDC, _prescribeService.Scrub(rpm.MedicationSIG.NDC)),
                                                                                       new XAttribute(MedicationSIG.DatabaseMetaData.RXNORMCode, _prescribeService.Scrub(rpm.MedicationSIG.RXNORMCode)),
                                                                                       new XAttribute(MedicationSIG.DatabaseMetaData.RXNORMQualifier, _prescribeService.Scrub(rpm.MedicationSIG.RXNORMQualifier)),
                                                                                       new XAttribute(MedicationSIG.DatabaseMetaData.SupervisingProviderDEA, _prescribeService.Scrub(rpm.MedicationSIG.SupervisingProviderDEA)),
                                                                                       new XAttribute(MedicationSIG.DatabaseMetaData.SupervisingProviderNPI, _prescribeService.Scrub(rpm.MedicationSIG.SupervisingProviderNPI)),
                                                                                       new XAttribute(MedicationSIG.DatabaseMetaData.Strength, _prescribeService.Scrub(rpm.MedicationSIG.Strength)),
                                                                                       new XAttribute(MedicationSIG.DatabaseMetaData.StrengthUnits, _prescribeService.Scrub(rpm.MedicationSIG.StrengthUnits)),
                                                                                       new XAttribute(MedicationSIG.DatabaseMetaData.ControlledScheduleTag, _prescribeService.Scrub(rpm.MedicationSIG.ControlledScheduleTag)),
                                                                                       new XAttribute(MedicationSIG.DatabaseMetaData.PotencyUnitCode, _prescribeService.Scrub(rpm.MedicationSIG.PotencyUnitCode)),
                                                                                       new XAttribute(MedicationSIG.DatabaseMetaData.IsSupply, _prescribeService.Scrub(rpm.MedicationSIG.IsSupply)),

                                                                                       new XAttribute(MedicationSIG.DatabaseMetaData.CreatedDate, _prescribeService.Scrub(rpm.MedicationSIG.CreatedDateTime)),
                                                                                       new XAttribute(MedicationSIG.DatabaseMetaData.WrittenDate, _prescribeService.Scrub(rpm.MedicationSIG.WrittenDate)),
                                                                                       new XAttribute(MedicationSIG.DatabaseMetaData.EarliestFillDate, _prescribeService.Scrub(rpm.MedicationSIG.EarliestFillDate)),
                                                                                       new XAttribute(MedicationSIG.DatabaseMetaData.CancelledDate, _prescribeService.Scrub(DateTime.UtcNow.Date.ToString("yyyyMMdd"))),
                                                                                       new XAttribute(MedicationSIG.DatabaseMetaData.BrandMedicallyNecessary, _prescribeService.Scrub(rpm.MedicationSIG.BrandMedicallyNecessary)),
                                                                                       new XAttribute(MedicationSIG.DatabaseMetaData.RouteSnomedConceptID, _prescribeService.Scrub(rpm.MedicationSIG.GetRoute()?.SnomedConceptID)),
                                                                                       new XAttribute(MedicationSIG.DatabaseMetaData.PRNReason, _prescribeService.Scrub(reason?.Name)),
                                                                                       new XAttribute(MedicationSIG.DatabaseMetaData.PRNSnomedConceptID, _prescribeService.Scrub(reason?.SnomedConceptID)),

                                                                                       //PatienteRxEligibility
                                                                                       rpm.MedicationSIG.PatienteRxEligibilityUid != Guid.Empty ?
                                                                                       new XElement(PatienteRxEligibility.DatabaseMetaData.DbTableName,
                                                                                                    new XAttribute(PatienteRxEligibility.DatabaseMetaData.PatienteRxEligibilityUid, _prescribeService.Scrub(rpm.MedicationSIG.PatienteRxEligibilityUid)),
                                                                                                    new XAttribute(PatienteRxEligibility.DatabaseMetaData.PatientUid, _prescribeService.Scrub(rpm.MedicationSIG.PatienteRxEligibility.PatientUid)),
                                                                                                    new XAttribute("RelationshipCode", _prescribeService.Scrub(rpm.MedicationSIG.PatienteRxEligibility.RelationshiptoCardHolder)),
                                                                                                    new XAttribute(PatienteRxEligibility.DatabaseMetaData.Name, _prescribeService.Scrub(rpm.MedicationSIG.PatienteRxEligibility.Name)),
                                                                                                    new XAttribute(PatienteRxEligibility.DatabaseMetaData.PayorID, _prescribeService.Scrub(rpm.MedicationSIG.PatienteRxEligibility.PayorID)),
                                                                                                    new XAttribute(PatienteRxEligibility.DatabaseMetaData.HealthPlanName, _prescribeService.Scrub(rpm.MedicationSIG.PatienteRxEligibility.HealthPlanName)),
                                                                                                    new XAttribute(PatienteRxEligibility.DatabaseMetaData.HealthPlanID, _prescribeService.Scrub(rpm.MedicationSIG.PatienteRxEligibility.HealthPlanID)),
                                                                                                    new XAttribute(PatienteRxEligibility.DatabaseMetaData.GroupName, _prescribeService.Scrub(rpm.MedicationSIG.PatienteRxEligibility.GroupName)),
                                                                                                    new XAttribute(PatienteRxEligibility.DatabaseMetaData.GroupID, _prescribeService.Scrub(rpm.MedicationSIG.PatienteRxEligibility.GroupID)),
                                                                                                    new XAttribute(PatienteRxEligibility.MetaData.CardholderID, _prescribeService.Scrub(rpm.MedicationSIG.PatienteRxEligibility.CardholderID)),
                                                                                                    new XAttribute(PatienteRxEligibility.MetaData.CardholderName, _prescribeService.Scrub(rpm.MedicationSIG.PatienteRxEligibility.CardholderName)),
                                                                                                    new XAttribute(PatienteRxEligibility.DatabaseMetaData.SubscriberID, _prescribeService.Scrub(rpm.MedicationSIG.PatienteRxEligibility.SubscriberID)),
                                                                                                    new XAttribute(PatienteRxEligibility.DatabaseMetaData.EffectiveDate, _prescribeService.Scrub(rpm.MedicationSIG.PatienteRxEligibility.EffectiveDate)),
                                                                                                    new XAttribute(PatienteRxEligibility.DatabaseMetaData.ExpirationDate, _prescribeService.Scrub(rpm.MedicationSIG.PatienteRxEligibility.ExpirationDate)),
                                                                                                    new XAttribute(PatienteRxEligibility.DatabaseMetaData.EligibilityDate, _prescribeService.Scrub(rpm.MedicationSIG.PatienteRxEligibility.EligibilityDate)),
                                                                                                    new XAttribute(PatienteRxEligibility.DatabaseMetaData.MailOrderEligible, _prescribeService.Scrub(rpm.MedicationSIG.PatienteRxEligibility.MailOrderEligible)),
                                                                                                    new XAttribute(PatienteRxEligibility.DatabaseMetaData.PharmacyEligible, _prescribeService.Scrub(rpm.MedicationSIG.PatienteRxEligibility.PharmacyEligible)),

                                                                                                    new XAttribute(PatienteRxEligibility.DatabaseMetaData.LastName, _prescribeService.Scrub(rpm.MedicationSIG.PatienteRxEligibility.LastName)),
                                                                                                    new XAttribute(PatienteRxEligibility.DatabaseMetaData.FirstName, _prescribeService.Scrub(rpm.MedicationSIG.PatienteRxEligibility.FirstName)),
                                                                                                    new XAttribute(PatienteRxEligibility.DatabaseMetaData.MiddleName, _prescribeService.Scrub(rpm.MedicationSIG.PatienteRxEligibility.MiddleName)),
                                                                                                    new XAttribute(PatienteRxEligibility.DatabaseMetaData.Prefix, _prescribeService.Scrub(rpm.MedicationSIG.PatienteRxEligibility.Prefix)),
                                                                                                    new XAttribute(PatienteRxEligibility.DatabaseMetaData.Suffix, _prescribeService.Scrub(rpm.MedicationSIG.PatienteRxEligibility.Suffix)),

                                                                                                    new XAttribute(PatienteRxEligibility.DatabaseMetaData.Address1, _prescribeService.Scrub(rpm.MedicationSIG.PatienteRxEligibility.Address1)),
                                                                                                    new XAttribute(PatienteRxEligibility.DatabaseMetaData.Address2, _prescribeService.Scrub(rpm.MedicationSIG.PatienteRxEligibility.Address2)),
                                                                                                    new XAttribute(PatienteRxEligibility.DatabaseMetaData.City, _prescribeService.Scrub(rpm.MedicationSIG.PatienteRxEligibility.City)),
                                                                                                    new XAttribute(PatienteRxEligibility.DatabaseMetaData.State, _prescribeService.Scrub(rpm.MedicationSIG.PatienteRxEligibility.State)),
                                                                                                    new XAttribute(PatienteRxEligibility.DatabaseMetaData.Zip, _prescribeService.Scrub(rpm.MedicationSIG.PatienteRxEligibility.Zip)),

                                                                                                    new XAttribute(PatienteRxEligibility.DatabaseMetaData.Bin, _prescribeService.Scrub(rpm.MedicationSIG.PatienteRxEligibility.Bin)),
                                                                                                    new XAttribute(PatienteRxEligibility.DatabaseMetaData.Pcn, _prescribeService.Scrub(rpm.MedicationSIG.PatienteRxEligibility.Pcn)),
                                                                                                    new XAttribute(PatienteRxEligibility.DatabaseMetaData.InsuranceTypeCode, _prescribeService.Scrub(rpm.MedicationSIG.PatienteRxEligibility.InsuranceTypeCode)),
                                                                                                    new XAttribute(PatienteRxEligibility.DatabaseMetaData.InterchangeControlNumber, _prescribeService.Scrub(rpm.MedicationSIG.PatienteRxEligibility.InterchangeControlNumber)))
                                                                                                    : null,

                                                                                       //RelMedicationDiagnosis
                                                                                       rpm.MedicationSIG.RelMedicationDiagnosisMedicationSIG.Where(x => !x.Inactive).OrderBy(x => x.DisplayOrder).Select(rmd => new XElement(RelMedicationDiagnosis.DatabaseMetaData.DbTableName,
                                                                                                                                                                        new XAttribute(RelMedicationDiagnosis.DatabaseMetaData.RelMedicationDiagnosisUid, _prescribeService.Scrub(rmd.RelMedicationDiagnosisUid)),
                                                                                                                                                                        new XAttribute(RelMedicationDiagnosis.DatabaseMetaData.DiagnosisCode9, _prescribeService.Scrub(rmd.Code9)),
                                                                                                                                                                        new XAttribute(RelMedicationDiagnosis.DatabaseMetaData.Inactive, _prescribeService.Scrub(rmd.Inactive)),
                                                                                                                                                                        new XAttribute(RelMedicationDiagnosis.DatabaseMetaData.IsDelete, _prescribeService.Scrub(rmd.IsDelete)),

                                                                                                                                                                        new XAttribute(RelMedicationDiagnosis.MetaData.DiagnosisCode, _prescribeService.Scrub(rmd.Code)),
                                                                                                                                                                        new XAttribute(RelMedicationDiagnosis.MetaData.DiagnosisCodeType, _prescribeService.Scrub(rmd.CodeType)),
                                                                                                                                                                        new XAttribute(RelMedicationDiagnosis.MetaData.Description, _prescribeService.Scrub(rmd.CodeDescription)))).ToList<XElement>(),

                                                                                       //SIGDetail
                                                                                       rpm.MedicationSIG.SIGDetailMedicationSIG.OrderBy(x => x.DisplayOrder).Select(det => new XElement(SIGDetail.DatabaseMetaData.DbTableName,
                                                                                                                                                                    new XAttribute(SIGDetail.DatabaseMetaData.SIGDetailUid, _prescribeService.Scrub(det.SIGDetailUid)),
                                                                                                                                                                    new XAttribute(SIGDetail.DatabaseMetaData.Direction, _prescribeService.Scrub(det.DirectionEPrescribe)),
                                                                                                                                                                    new XAttribute(SIGDetail.DatabaseMetaData.DosageQuantity, _prescribeService.Scrub(det.DosageQuantityTrim)),
                                                                                                                                                                    new XAttribute(SIGDetail.DatabaseMetaData.DosageUnit, _prescribeService.Scrub(det.DosageUnit)),
                                                                                                                                                                    new XAttribute(SIGDetail.DatabaseMetaData.Quantity, _prescribeService.Scrub(det.QuantityTrim)),
                                                                                                                                                                    new XAttribute(SIGDetail.DatabaseMetaData.Frequency, _prescribeService.Scrub(det.Frequency)),
                                                                                                                                                                    new XAttribute(SIGDetail.DatabaseMetaData.ItemStartDate, _prescribeService.Scrub(det.ItemStartDate)),
                                                                                                                                                                    new XAttribute(SIGDetail.DatabaseMetaData.IsUserDefinedDrug, _prescribeService.Scrub(det.IsUserDefinedDrug)),
                                                                                                                                                                    new XAttribute(SIGDetail.DatabaseMetaData.Comment, _prescribeService.Scrub(det.CommentEPrescribe)),
                                                                                                                                                                    new XAttribute(SIGDetail.DatabaseMetaData.Duration, _prescribeService.Scrub(det.DurationNull)),

                                                                                                                                                                    new XAttribute(SIGDetail.MetaData.DosageSuppress, _prescribeService.Scrub(_prescribeService.HasFreeFormTextInSig(det))),
                                                                                                                                                                    new XAttribute(SIGDetail.MetaData.FrequencySuppress, _prescribeService.Scrub(_prescribeService.HasFreeFormTextInSig(det))),
                                                                                                                                                                    new XAttribute(SIGDetail.MetaData.DosageUnitCode, _prescribeService.Scrub(det.GetDosageUnit()?.NCItCode)),
                                                                                                                                                                    new XAttribute(SIGDetail.MetaData.Action, _prescribeService.Scrub(det.Action)),
                                                                                                                                                                    new XAttribute(SIGDetail.MetaData.ActionSnomedConceptID, _prescribeService.Scrub(det.GetAction()?.SnomedConceptID)),
                                                                                                                                                                    new XAttribute(SIGDetail.MetaData.FrequencySnomedTerm, _prescribeService.Scrub(det.GetFrequency()?.Description?.term)),
                                                                                                                                                                    new XAttribute(SIGDetail.MetaData.FrequencySnomedConceptID, _prescribeService.Scrub(det.GetFrequency()?.SnomedConceptID)),
                                                                                                                                                                    new XAttribute(SIGDetail.MetaData.FrequencyNumericValue, _prescribeService.Scrub(det.GetFrequency()?.NumericValueNull)),
                                                                                                                                                                    new XAttribute(SIGDetail.MetaData.FrequencyDosesPerDay, _prescribeService.Scrub(det.GetFrequency()?.DosesPerDayNull != null ? SIGDetail.SurescriptsNumericTrim(det.GetFrequency()?.DosesPerDay.ToString()) : null)),
                                                                                                                                                                    new XAttribute(SIGDetail.MetaData.FrequencyRangeMinValue, _prescribeService.Scrub(det.GetFrequency()?.RangeMinValueNull)),
                                                                                                                                                                    new XAttribute(SIGDetail.MetaData.FrequencyRangeMaxValue, _prescribeService.Scrub(det.GetFrequency()?.RangeMaxValueNull)),
                                                                                                                                                                    new XAttribute(SIGDetail.MetaData.FrequencyInstructionsType, _prescribeService.Scrub(det.GetFrequency()?.InstructionsType))))
                                                                                                                                                                    .ToList<XElement>())
                                                                                                 : null,

                                              //Patient
                                              rpm.PatientUid != Guid.Empty ? new XElement("Patient",
                                                                                          new XAttribute(Patient.DatabaseMetaData.PersonUid, _prescribeService.Scrub(rpm.PatientUid)),
                                                                                          new XAttribute(Person.DatabaseMetaData.FirstName, _prescribeService.Scrub(rpm.Patient.Person.FirstName)),
                                                                                          new XAttribute(Person.DatabaseMetaData.LastName, _prescribeService.Scrub(rpm.Patient.Person.LastName)),
                                                                                          new XAttribute(Person.DatabaseMetaData.MiddleName, _prescribeService.Scrub(rpm.Patient.Person.MiddleName)),
                                                                                          new XAttribute(Person.DatabaseMetaData.Prefix, _prescribeService.Scrub(rpm.Patient.Person.Prefix)),
                                                                                          new XAttribute(Person.DatabaseMetaData.Suffix, _prescribeService.Scrub(rpm.Patient.Person.Suffix)),
                                                                                          new XAttribute(Person.MetaData.FullName, _prescribeService.Scrub(rpm.Patient.Person.FullName)),
                                                                                          new XAttribute(Address.DatabaseMetaData.Address1, _prescribeService.Scrub(rpm.Patient.Person.Address1.Address1)),
                                                                                          new XAttribute(Address.DatabaseMetaData.Address2, _prescribeService.Scrub(rpm.Patient.Person.Address1.Address2)),
                                                                                          new XAttribute(Address.DatabaseMetaData.City, _prescribeService.Scrub(rpm.Patient.Person.Address1.City)),
                                                                                          new XAttribute(Address.DatabaseMetaData.State, _prescribeService.Scrub(rpm.Patient.Person.Address1.State)),
                                                                                          new XAttribute(Address.DatabaseMetaData.Zip, _prescribeService.Scrub(rpm.Patient.Person.Address1.Zip)),
                                                                                          new XAttribute(Address.DatabaseMetaData.Country, _prescribeService.Scrub(RxMessageCodes.SurescriptsCountryCode(rpm.Patient.Person.Address1.Country))),
                                                                                          new XAttribute(Phone.DatabaseMetaData.DbTableName + 1, _prescribeService.Scrub(rpm.Patient.Person.Phone1.PhoneNumber)),
                                                                                          new XAttribute(Phone.DatabaseMetaData.PhoneType + 1, _prescribeService.Scrub(rpm.Patient.Person.Phone1.PhoneType)),
                                                                                          new XAttribute(Phone.DatabaseMetaData.DbTableName + 2, _prescribeService.Scrub(rpm.Patient.Person.Phone2.PhoneNumber)),
                                                                                          new XAttribute(Phone.DatabaseMetaData.PhoneType + 2, _prescribeService.Scrub(rpm.Patient.Person.Phone2.PhoneType)),
                                                                                          new XAttribute(Phone.DatabaseMetaData.DbTableName + 3, _prescribeService.Scrub(rpm.Patient.Person.Phone3.PhoneNumber)),
                                                                                          new XAttribute(Phone.DatabaseMetaData.PhoneType + 3, _prescribeService.Scrub(rpm.Patient.Person.Phone3.PhoneType)),
                                                                                          new XAttribute(Phone.DatabaseMetaData.DbTableName + 4, _prescribeService.Scrub(rpm.Patient.Person.Phone4.PhoneNumber)),
                                                                                          new XAttribute(Phone.DatabaseMetaData.PhoneType + 4, _prescribeService.Scrub(rpm.Patient.Person.Phone4.PhoneType)),
                                                                                          new XAttribute("Gender", _prescribeService.Scrub(rpm.Patient.Person.Gender?.SurescriptsANSICode)),
                                                                                          new XAttribute(Person.DatabaseMetaData.Birthdate, _prescribeService.Scrub(rpm.Patient.Person.Birthdate)),
                                                                                          new XAttribute(Person.DatabaseMetaData.MaritalStatus, _prescribeService.Scrub(rpm.Patient.Person.MaritalStatus?.Name)),
                                                                                          new XAttribute(Patient.MetaData.eRXHPatientConsent, _prescribeService.Scrub(rpm.Patient.eRXHPatientConsent)),
                                                                                          new XAttribute("SocialSecurityNumber", _prescribeService.Scrub(rpm.Patient.Person.SocialSecurityNumber)),
                                                                                          new XAttribute(Patient.DatabaseMetaData.ExternalID, _prescribeService.Scrub(rpm.Patient.ExternalID)),

                                                                                          //PatienteRxEligibility
                                                                                          patRxElig != null ?
                                                                                          new XElement(PatienteRxEligibility.DatabaseMetaData.DbTableName,
                                                                                                      new XAttribute(PatienteRxEligibility.DatabaseMetaData.PatienteRxEligibilityUid, _prescribeService.Scrub(patRxElig.PatienteRxEligibilityUid)),
                                                                                                      new XAttribute(PatienteRxEligibility.DatabaseMetaData.PatientUid, _prescribeService.Scrub(patRxElig.PatientUid)),
                                                                                                      new XAttribute("RelationshipCode", _prescribeService.Scrub(patRxElig.RelationshiptoCardHolder)),
                                                                                                      new XAttribute(PatienteRxEligibility.DatabaseMetaData.Name, _prescribeService.Scrub(patRxElig.Name)),
                                                                                                      new XAttribute(PatienteRxEligibility.DatabaseMetaData.PayorID, _prescribeService.Scrub(patRxElig.PayorID)),
                                                                                                      new XAttribute(PatienteRxEligibility.DatabaseMetaData.HealthPlanName, _prescribeService.Scrub(patRxElig.HealthPlanName)),
                                                                                                      new XAttribute(PatienteRxEligibility.DatabaseMetaData.HealthPlanID, _prescribeService.Scrub(patRxElig.HealthPlanID)),
                                                                                                      new XAttribute(PatienteRxEligibility.DatabaseMetaData.GroupName, _prescribeService.Scrub(patRxElig.GroupName)),
                                                                                                      new XAttribute(PatienteRxEligibility.DatabaseMetaData.GroupID, _prescribeService.Scrub(patRxElig.GroupID)),
                                                                                                      new XAttribute(PatienteRxEligibility.MetaData.CardholderID, _prescribeService.Scrub(patRxElig.CardholderID)),
                                                                                                      new XAttribute(PatienteRxEligibility.MetaData.CardholderName, _prescribeService.Scrub(patRxElig.CardholderName)),
                                                                                                      new XAttribute(PatienteRxEligibility.DatabaseMetaData.SubscriberID, _prescribeService.Scrub(patRxElig.SubscriberID)),
                                                                                                      new XAttribute(PatienteRxEligibility.DatabaseMetaData.EffectiveDate, _prescribeService.Scrub(patRxElig.EffectiveDate)),
                                                                                                      new XAttribute(PatienteRxEligibility.DatabaseMetaData.ExpirationDate, _prescribeService.Scrub(patRxElig.ExpirationDate)),
                                                                                                      new XAttribute(PatienteRxEligibility.DatabaseMetaData.EligibilityDate, _prescribeService.Scrub(patRxElig.EligibilityDate)),
                                                                                                      new XAttribute(PatienteRxEligibility.DatabaseMetaData.MailOrderEligible, _prescribeService.Scrub(patRxElig.MailOrderEligible)),
                                                                                                      new XAttribute(PatienteRxEligibility.DatabaseMetaData.PharmacyEligible, _prescribeService.Scrub(patRxElig.PharmacyEligible)),

                                                                                                      new XAttribute(PatienteRxEligibility.DatabaseMetaData.LastName, _prescribeService.Scrub(patRxElig.LastName)),
                                                                                                      new XAttribute(PatienteRxEligibility.DatabaseMetaData.FirstName, _prescribeService.Scrub(patRxElig.FirstName)),
                                                                                                      new XAttribute(PatienteRxEligibility.DatabaseMetaData.MiddleName, _prescribeService.Scrub(patRxElig.MiddleName)),
                                                                                                      new XAttribute(PatienteRxEligibility.DatabaseMetaData.Prefix, _prescribeService.Scrub(patRxElig.Prefix)),
                                                                                                      new XAttribute(PatienteRxEligibility.DatabaseMetaData.Suffix, _prescribeService.Scrub(patRxElig.Suffix)),

                                                                                                      new XAttribute(PatienteRxEligibility.DatabaseMetaData.Address1, _prescribeService.Scrub(patRxElig.Address1)),
                                                                                                      new XAttribute(PatienteRxEligibility.DatabaseMetaData.Address2, _prescribeService.Scrub(patRxElig.Address2)),
                                                                                                      new XAttribute(PatienteRxEligibility.DatabaseMetaData.City, _prescribeService.Scrub(patRxElig.City)),
                                                                                                      new XAttribute(PatienteRxEligibility.DatabaseMetaData.State, _prescribeService.Scrub(patRxElig.State)),
                                                                                                      new XAttribute(PatienteRxEligibility.DatabaseMetaData.Zip, _prescribeService.Scrub(patRxElig.Zip)),

                                                                                                      new XAttribute(PatienteRxEligibility.DatabaseMetaData.Bin, _prescribeService.Scrub(patRxElig.Bin)),
                                                                                                      new XAttribute(PatienteRxEligibility.DatabaseMetaData.Pcn, _prescribeService.Scrub(patRxElig.Pcn)),
                                                                                                      new XAttribute(PatienteRxEligibility.DatabaseMetaData.InsuranceTypeCode, _prescribeService.Scrub(patRxElig.InsuranceTypeCode)),
                                                                                                      new XAttribute(PatienteRxEligibility.DatabaseMetaData.InterchangeControlNumber, _prescribeService.Scrub(patRxElig.InterchangeControlNumber)))
                                                                                                      : null)
                                               : null,

                                              //Pharmacy
                                              masterPharmacy != null ? new XElement("Pharmacy",
                                                                                     new XAttribute("PharmacyUid", _prescribeService.Scrub(rpm.DataXML.PharmacyUid)),

                                                                                     new XAttribute(MasterPharmacy.DatabaseMetaData.MasterPharmacyUid, _prescribeService.Scrub(masterPharmacy.MasterPharmacyUid)),
                                                                                     new XAttribute(MasterPharmacy.DatabaseMetaData.PharmacyClearinghouseUid, _prescribeService.Scrub(masterPharmacy.PharmacyClearinghouseUid)),
                                                                                     new XAttribute(MasterPharmacy.DatabaseMetaData.Name, _prescribeService.Scrub(masterPharmacy.Name)),
                                                                                     new XAttribute(Address.DatabaseMetaData.Address1, _prescribeService.Scrub(masterPharmacy.Address.Address1)),
                                                                                     new XAttribute(Address.DatabaseMetaData.Address2, _prescribeService.Scrub(masterPharmacy.Address.Address2)),
                                                                                     new XAttribute(Address.DatabaseMetaData.City, _prescribeService.Scrub(masterPharmacy.Address.City)),
                                                                                     new XAttribute(Address.DatabaseMetaData.State, _prescribeService.Scrub(masterPharmacy.Address.State)),
                                                                                     new XAttribute(Address.DatabaseMetaData.Zip, _prescribeService.Scrub(masterPharmacy.Address.Zip)),
                                                                                     new XAttribute(Address.DatabaseMetaData.Country, _prescribeService.Scrub(RxMessageCodes.SurescriptsCountryCode(masterPharmacy.Address.Country))),

                                                                                     new XAttribute(Phone.DatabaseMetaData.DbTableName + 1, _prescribeService.Scrub(masterPharmacy.Phone1.PhoneNumber)),
                                                                                     new XAttribute(Phone.DatabaseMetaData.PhoneType + 1, _prescribeService.Scrub(masterPharmacy.Phone1.PhoneType)),
                                                                                     new XAttribute("SupportsSMS1", _prescribeService.Scrub(masterPharmacy.Phone1SMSFromXML)),
                                                                                     new XAttribute(Phone.DatabaseMetaData.DbTableName + 2, _prescribeService.Scrub(masterPharmacy.Phone2.PhoneNumber)),
                                                                                     new XAttribute(Phone.DatabaseMetaData.PhoneType + 2, _prescribeService.Scrub(masterPharmacy.Phone2.PhoneType)),
                                                                                     new XAttribute("SupportsSMS2", _prescribeService.Scrub(masterPharmacy.Phone2SMSFromXML)),
                                                                                     new XAttribute(Phone.DatabaseMetaData.DbTableName + 3, _prescribeService.Scrub(masterPharmacy.Phone3.PhoneNumber)),
                                                                                     new XAttribute(Phone.DatabaseMetaData.PhoneType + 3, _prescribeService.Scrub(masterPharmacy.Phone3.PhoneType)),
                                                                                     new XAttribute("SupportsSMS3", _prescribeService.Scrub(masterPharmacy.Phone3SMSFromXML)),
                                                                                     new XAttribute(Phone.DatabaseMetaData.DbTableName + 4, _prescribeService.Scrub(masterPharmacy.Phone4NumberFromXML)),
                                                                                     new XAttribute(Phone.DatabaseMetaData.PhoneType + 4, _prescribeService.Scrub(masterPharmacy.Phone4TypeFromXML)),
                                                                                     new XAttribute("SupportsSMS4", _prescribeService.Scrub(masterPharmacy.Phone4SMSFromXML)),
                                                                                     new XAttribute(Phone.DatabaseMetaData.DbTableName + 5, _prescribeService.Scrub(masterPharmacy.Phone5NumberFromXML)),
                                                                                     new XAttribute(Phone.DatabaseMetaData.PhoneType + 5, _prescribeService.Scrub(masterPharmacy.Phone5TypeFromXML)),
                                                                                     new XAttribute("SupportsSMS5", _prescribeService.Scrub(masterPharmacy.Phone5SMSFromXML)),
                                                                                     new XAttribute(Phone.DatabaseMetaData.DbTableName + 6, _prescribeService.Scrub(masterPharmacy.Phone6NumberFromXML)),
                                                                                     new XAttribute(Phone.DatabaseMetaData.PhoneType + 6, _prescribeService.Scrub(masterPharmacy.Phone6TypeFromXML)),
                                                                                     new XAttribute("SupportsSMS6", _prescribeService.Scrub(masterPharmacy.Phone6SMSFromXML)),
                                                                                     new XAttribute(Phone.DatabaseMetaData.DbTableName + 7, _prescribeService.Scrub(masterPharmacy.Phone7NumberFromXML)),
                                                                                     new XAttribute(Phone.DatabaseMetaData.PhoneType + 7, _prescribeService.Scrub(masterPharmacy.Phone7TypeFromXML)),
                                                                                     new XAttribute("SupportsSMS7", _prescribeService.Scrub(masterPharmacy.Phone7SMSFromXML)),
                                                                                     new XAttribute(Phone.DatabaseMetaData.DbTableName + 8, _prescribeService.Scrub(masterPharmacy.Phone8NumberFromXML)),
                                                                                     new XAttribute(Phone.DatabaseMetaData.PhoneType + 8, _prescribeService.Scrub(masterPharmacy.Phone8TypeFromXML)),
                                                                                     new XAttribute("SupportsSMS8", _prescribeService.Scrub(masterPharmacy.Phone8SMSFromXML)),

                                                                                     new XAttribute(MasterPharmacy.DatabaseMetaData.PharmacyID, _prescribeService.Scrub(masterPharmacy.PharmacyID)),
                                                                                     new XAttribute(MasterPharmacy.DatabaseMetaData.Email, _prescribeService.Scrub(masterPharmacy.Email)),
                                                                                     new XAttribute(MasterPharmacy.DatabaseMetaData.CrossStreet, _prescribeService.Scrub(masterPharmacy.CrossStreet)),
                                                                                     new XAttribute(MasterPharmacy.DatabaseMetaData.ServiceLevelCode, _prescribeService.Scrub(masterPharmacy.ServiceLevelCode)),
                                                                                     new XAttribute(MasterPharmacy.DatabaseMetaData.NPI, _prescribeService.Scrub(masterPharmacy.NPI)),
                                                                                     new XAttribute(MasterPharmacy.DatabaseMetaData.SpecialtyID, _prescribeService.Scrub(masterPharmacy.SpecialtyID)),
                                                                                     new XAttribute(MasterPharmacy.DatabaseMetaData.FileID, _prescribeService.Scrub(masterPharmacy.FileID)),
                                                                                     new XAttribute(MasterPharmacy.DatabaseMetaData.StateLicenseNumber, _prescribeService.Scrub(masterPharmacy.StateLicenseNumber)),
                                                                                     new XAttribute(MasterPharmacy.DatabaseMetaData.MedicareNumber, _prescribeService.Scrub(masterPharmacy.MedicareNumber)),
                                                                                     new XAttribute(MasterPharmacy.DatabaseMetaData.MedicaidNumber, _prescribeService.Scrub(masterPharmacy.MedicaidNumber)),
                                                                                     new XAttribute(MasterPharmacy.DatabaseMetaData.PPONumber, _prescribeService.Scrub(masterPharmacy.PPONumber)),
                                                                                     new XAttribute(MasterPharmacy.DatabaseMetaData.PayerID, _prescribeService.Scrub(masterPharmacy.PayerID)),
                                                                                     new XAttribute(MasterPharmacy.DatabaseMetaData.BINLocationNumber, _prescribeService.Scrub(masterPharmacy.BINLocationNumber)),
                                                                                     new XAttribute(MasterPharmacy.DatabaseMetaData.DEANumber, _prescribeService.Scrub(masterPharmacy.DEANumber)),
                                                                                     new XAttribute(MasterPharmacy.DatabaseMetaData.HIN, _prescribeService.Scrub(masterPharmacy.HIN)),
                                                                                     new XAttribute(MasterPharmacy.DatabaseMetaData.SecondaryCoverage, _prescribeService.Scrub(masterPharmacy.SecondaryCoverage)),
                                                                                     new XAttribute(MasterPharmacy.DatabaseMetaData.NAICCode, _prescribeService.Scrub(masterPharmacy.NAICCode)),
                                                                                     new XAttribute(MasterPharmacy.DatabaseMetaData.PromotionNumber, _prescribeService.Scrub(masterPharmacy.PromotionNumber)),
                                                                                     new XAttribute(MasterPharmacy.DatabaseMetaData.SocialSecurity, _prescribeService.Scrub(masterPharmacy.SocialSecurity)),
                                                                                     new XAttribute(MasterPharmacy.DatabaseMetaData.PriorAuthorization, _prescribeService.Scrub(masterPharmacy.PriorAuthorization)),
                                                                                     new XAttribute(MasterPharmacy.DatabaseMetaData.MutuallyDefined, _prescribeService.Scrub(masterPharmacy.MutuallyDefined)),
                                                                                     new XAttribute(MasterPharmacy.DatabaseMetaData.eRxVersion, _prescribeService.Scrub(masterPharmacy.VersionFromXML))) : null,

                                              //Provider
                                              provider != null ? new XElement("Provider",
                                                                              new XAttribute(Provider.DatabaseMetaData.PersonUid, _prescribeService.Scrub(provider.PersonUid)),
                                                                              new XAttribute(Person.MetaData.FullName, _prescribeService.Scrub(provider.Person.FullName)),
                                                                              new XAttribute(Person.DatabaseMetaData.FirstName, _prescribeService.Scrub(provider.Person.FirstName)),
                                                                              new XAttribute(Person.DatabaseMetaData.LastName, _prescribeService.Scrub(provider.Person.LastName)),
                                                                              new XAttribute(Person.DatabaseMetaData.MiddleName, _prescribeService.Scrub(provider.Person.MiddleName)),
                                                                              new XAttribute(Person.DatabaseMetaData.Prefix, _prescribeService.Scrub(provider.Person.Prefix)),
                                                                              new XAttribute(Person.DatabaseMetaData.Suffix, _prescribeService.Scrub(provider.Person.Suffix)),
                                                                              new XAttribute(Address.DatabaseMetaData.Address1, _prescribeService.Scrub(provider.Person.Address1.Address1)),
                                                                              new XAttribute(Address.DatabaseMetaData.Address2, _prescribeService.Scrub(provider.Person.Address1.Address2)),
                                                                              new XAttribute(Address.DatabaseMetaData.City, _prescribeService.Scrub(provider.Person.Address1.City)),
                                                                              new XAttribute(Address.DatabaseMetaData.State, _prescribeService.Scrub(provider.Person.Address1.State)),
                                                                              new XAttribute(Address.DatabaseMetaData.Zip, _prescribeService.Scrub(provider.Person.Address1.Zip)),
                                                                              new XAttribute(Address.DatabaseMetaData.Country, _prescribeService.Scrub(RxMessageCodes.SurescriptsCountryCode(provider.Person.Address1.Country))),
                                                                              new XAttribute(Phone.DatabaseMetaData.DbTableName + 1, _prescribeService.Scrub(provider.Person.Phone1.PhoneNumber)),
                                                                              new XAttribute(Phone.DatabaseMetaData.PhoneType + 1, _prescribeService.Scrub(provider.Person.Phone1.PhoneType)),
                                                                              new XAttribute(Phone.DatabaseMetaData.DbTableName + 2, _prescribeService.Scrub(provider.Person.Phone2.PhoneNumber)),
                                                                              new XAttribute(Phone.DatabaseMetaData.PhoneType + 2, _prescribeService.Scrub(provider.Person.Phone2.PhoneType)),
                                                                              new XAttribute(Phone.DatabaseMetaData.DbTableName + 3, _prescribeService.Scrub(provider.Person.Phone3.PhoneNumber)),
                                                                              new XAttribute(Phone.DatabaseMetaData.PhoneType + 3, _prescribeService.Scrub(provider.Person.Phone3.PhoneType)),
                                                                              new XAttribute(Phone.DatabaseMetaData.DbTableName + 4, _prescribeService.Scrub(provider.Person.Phone4.PhoneNumber)),
                                                                              new XAttribute(Phone.DatabaseMetaData.PhoneType + 4, _prescribeService.Scrub(provider.Person.Phone4.PhoneType)),
                                                                              new XAttribute(Provider.DatabaseMetaData.NPI, _prescribeService.Scrub(provider.NPI)),
                                                                              new XAttribute(Provider.DatabaseMetaData.DEA, _prescribeService.Scrub(provider.DEA)),
                                                                              new XAttribute(Provider.DatabaseMetaData.UPIN, _prescribeService.Scrub(provider.UPIN)),
                                                                              new XAttribute(Provider.DatabaseMetaData.CTP, _prescribeService.Scrub(provider.CTP)),
                                                                              new XAttribute(Provider.DatabaseMetaData.ParticipantID, _prescribeService.Scrub(provider.ParticipantID))) : null,

                                              //ProviderDirectory
                                              providerDirectory != null ? new XElement(ProviderDirectory.DatabaseMetaData.DbTableName,
                                                                                       new XAttribute(ProviderDirectory.DatabaseMetaData.ProviderDirectoryUid, _prescribeService.Scrub(providerDirectory.ProviderDirectoryUid)),
                                                                                       new XAttribute(ProviderDirectory.DatabaseMetaData.ServiceLevel, _prescribeService.Scrub(providerDirectory.ServiceLevel)),
                                                                                       new XAttribute(ProviderDirectory.DatabaseMetaData.DefaultLocationServiceLevel, _prescribeService.Scrub(providerDirectory.DefaultLocationServiceLevelNull)),
                                                                                       new XAttribute(ProviderDirectory.DatabaseMetaData.ActiveStartTime, _prescribeService.Scrub(providerDirectory.ActiveStartTime)),
                                                                                       new XAttribute(ProviderDirectory.DatabaseMetaData.ActiveEndTime, _prescribeService.Scrub(providerDirectory.ActiveEndTime)),

                                                                                       new XAttribute(ProviderDirectory.DatabaseMetaData.SpecialtyID, _prescribeService.Scrub(providerDirectory.SpecialtyID)),
                                                                                       new XAttribute(ProviderDirectory.DatabaseMetaData.InStoreNCPDPID, _prescribeService.Scrub(providerDirectory.InStoreNCPDPID)),
                                                                                       new XAttribute(ProviderDirectory.DatabaseMetaData.SPI, _prescribeService.Scrub(providerDirectory.SPI)),
                                                                                       new XAttribute(ProviderDirectory.DatabaseMetaData.FileID, _prescribeService.Scrub(providerDirectory.FileID)),
                                                                                       new XAttribute(ProviderDirectory.DatabaseMetaData.StateLicenseNumber, _prescribeService.Scrub(providerDirectory.StateLicenseNumber)),
                                                                                       new XAttribute(ProviderDirectory.DatabaseMetaData.MedicareNumber, _prescribeService.Scrub(providerDirectory.MedicareNumber)),
                                                                                       new XAttribute(ProviderDirectory.DatabaseMetaData.MedicaidNumber, _prescribeService.Scrub(providerDirectory.MedicaidNumber)),
                                                                                       new XAttribute(ProviderDirectory.DatabaseMetaData.DentistLicenseNumber, _prescribeService.Scrub(providerDirectory.DentistLicenseNumber)),
                                                                                       new XAttribute(ProviderDirectory.DatabaseMetaData.UPIN, _prescribeService.Scrub(providerDirectory.UPIN)),
                                                                                       new XAttribute(ProviderDirectory.DatabaseMetaData.PPONumber, _prescribeService.Scrub(providerDirectory.PPONumber)),
                                                                                       new XAttribute(ProviderDirectory.DatabaseMetaData.DEANumber, _prescribeService.Scrub(providerDirectory.DEANumber)),
                                                                                       new XAttribute(ProviderDirectory.DatabaseMetaData.SocialSecurity, _prescribeService.Scrub(providerDirectory.SocialSecurity)),
                                                                                       new XAttribute(ProviderDirectory.DatabaseMetaData.NPI, _prescribeService.Scrub(providerDirectory.NPI)),
                                                                                       new XAttribute(ProviderDirectory.DatabaseMetaData.PriorAuthorization, _prescribeService.Scrub(providerDirectory.PriorAuthorization)),
                                                                                       new XAttribute(ProviderDirectory.DatabaseMetaData.MutuallyDefined, _prescribeService.Scrub(providerDirectory.MutuallyDefined)),

                                                                                       new XAttribute(ProviderDirectory.DatabaseMetaData.ClinicName, _prescribeService.Scrub(providerDirectory.ClinicName)),
                                                                                       new XAttribute(ProviderDirectory.DatabaseMetaData.LastName, _prescribeService.Scrub(providerDirectory.LastName)),
                                                                                       new XAttribute(ProviderDirectory.DatabaseMetaData.FirstName, _prescribeService.Scrub(providerDirectory.FirstName)),
                                                                                       new XAttribute(ProviderDirectory.DatabaseMetaData.MiddleName, _prescribeService.Scrub(providerDirectory.MiddleName)),
                                                                                       new XAttribute(ProviderDirectory.DatabaseMetaData.Suffix, _prescribeService.Scrub(providerDirectory.Suffix)),
                                                                                       new XAttribute(ProviderDirectory.DatabaseMetaData.Prefix, _prescribeService.Scrub(providerDirectory.Prefix)),
                                                                                       new XAttribute(ProviderDirectory.DatabaseMetaData.SpecialtyQualifier, _prescribeService.Scrub(providerDirectory.SpecialtyQualifier)),
                                                                                       new XAttribute(ProviderDirectory.DatabaseMetaData.SpecialtyCode, _prescribeService.Scrub(providerDirectory.SpecialtyCode)),

                                                                                       new XAttribute(ProviderDirectory.DatabaseMetaData.Address1, _prescribeService.Scrub(providerDirectory.Address.Address1)),
                                                                                       new XAttribute(ProviderDirectory.DatabaseMetaData.Address2, _prescribeService.Scrub(providerDirectory.Address.Address2)),
                                                                                       new XAttribute(ProviderDirectory.DatabaseMetaData.City, _prescribeService.Scrub(providerDirectory.Address.City)),
                                                                                       new XAttribute(ProviderDirectory.DatabaseMetaData.State, _prescribeService.Scrub(providerDirectory.Address.State)),
                                                                                       new XAttribute(ProviderDirectory.DatabaseMetaData.Zip, _prescribeService.Scrub(providerDirectory.Address.Zip)),
                                                                                       new XAttribute(ProviderDirectory.DatabaseMetaData.Country, _prescribeService.Scrub(RxMessageCodes.SurescriptsCountryCode(providerDirectory.Address.Country))),
                                                                                       new XAttribute(ProviderDirectory.DatabaseMetaData.Email, _prescribeService.Scrub(providerDirectory.Email)),
                                                                                       new XAttribute(Phone.DatabaseMetaData.DbTableName + 1, _prescribeService.Scrub(providerDirectory.Phone1.PhoneNumber)),
                                                                                       new XAttribute(Phone.DatabaseMetaData.PhoneType + 1, _prescribeService.Scrub(providerDirectory.Phone1.PhoneType)),
                                                                                       new XAttribute(Phone.DatabaseMetaData.DbTableName + 2, _prescribeService.Scrub(providerDirectory.Phone2.PhoneNumber)),
                                                                                       new XAttribute(Phone.DatabaseMetaData.PhoneType + 2, _prescribeService.Scrub(providerDirectory.Phone2.PhoneType)),
                                                                                       new XAttribute(Phone.DatabaseMetaData.DbTableName + 3, _prescribeService.Scrub(providerDirectory.Phone3.PhoneNumber)),
                                                                                       new XAttribute(Phone.DatabaseMetaData.PhoneType + 3, _prescribeService.Scrub(providerDirectory.Phone3.PhoneType)),
                                                                                       new XAttribute(Phone.DatabaseMetaData.DbTableName + 4, _prescribeService.Scrub(providerDirectory.Phone4.PhoneNumber)),
                                                                                       new XAttribute(Phone.DatabaseMetaData.PhoneType + 4, _prescribeService.Scrub(providerDirectory.Phone4.PhoneType)),
                                                                                       new XAttribute(Phone.DatabaseMetaData.DbTableName + 5, _prescribeService.Scrub(providerDirectory.Phone5.PhoneNumber)),
                                                                                       new XAttribute(Phone.DatabaseMetaData.PhoneType + 5, _prescribeService.Scrub(providerDirectory.Phone5.PhoneType)),
                                                                                       new XAttribute(Phone.DatabaseMetaData.DbTableName + 6, _prescribeService.Scrub(providerDirectory.Phone6.PhoneNumber)),
                                                                                       new XAttribute(Phone.DatabaseMetaData.PhoneType + 6, _prescribeService.Scrub(providerDirectory.Phone6.PhoneType)),
                                                                                       new XAttribute(Phone.DatabaseMetaData.DbTableName + 7, _prescribeService.Scrub(providerDirectory.Phone7.PhoneNumber)),
                                                                                       new XAttribute(Phone.DatabaseMetaData.PhoneType + 7, _prescribeService.Scrub(providerDirectory.Phone7.PhoneType)),
                                                                                       new XAttribute(Phone.DatabaseMetaData.DbTableName + 8, _prescribeService.Scrub(providerDirectory.Phone8.PhoneNumber)),
                                                                                       new XAttribute(Phone.DatabaseMetaData.PhoneType + 8, _prescribeService.Scrub(providerDirectory.Phone8.PhoneType)),

                                                                                       new XAttribute(ProviderDirectory.DatabaseMetaData.DEAAuthorizingName, _prescribeService.Scrub(providerDirectory.DEAAuthorizingName)),
                                                                                       new XAttribute(ProviderDirectory.DatabaseMetaData.DirectAddress, _prescribeService.Scrub(providerDirectory.DirectAddress)),
                                                                                       new XAttribute(ProviderDirectory.DatabaseMetaData.OrganizationID, _prescribeService.Scrub(providerDirectory.OrganizationID)),
                                                                                       new XAttribute(ProviderDirectory.DatabaseMetaData.Data2000WaiverID, _prescribeService.Scrub(providerDirectory.Data2000WaiverID)),
                                                                                       new XAttribute(ProviderDirectory.DatabaseMetaData.HIN, _prescribeService.Scrub(providerDirectory.HIN)),
                                                                                       new XAttribute(ProviderDirectory.DatabaseMetaData.REMSHealthcareProviderEnrollmentID, _prescribeService.Scrub(providerDirectory.REMSHealthcareProviderEnrollmentID)),
                                                                                       new XAttribute(ProviderDirectory.DatabaseMetaData.StateControlSubstanceNumber, _prescribeService.Scrub(providerDirectory.StateControlSubstanceNumber)),
                                                                                       new XAttribute(ProviderDirectory.DatabaseMetaData.CertificateToPrescribe, _prescribeService.Scrub(providerDirectory.CertificateToPrescribe))) : null,

                                              //SupervisingProvider
                                              supervisingProvider != null ? new XElement("SupervisingProvider",
                                                                                         new XAttribute(Provider.DatabaseMetaData.PersonUid, _prescribeService.Scrub(supervisingProvider.PersonUid)),
                                                                                         new XAttribute(Person.MetaData.FullName, _prescribeService.Scrub(supervisingProvider.Person.FullName)),
                                                                                         new XAttribute(Person.DatabaseMetaData.FirstName, _prescribeService.Scrub(supervisingProvider.Person.FirstName)),
                                                                                         new XAttribute(Person.DatabaseMetaData.LastName, _prescribeService.Scrub(supervisingProvider.Person.LastName)),
                                                                                         new XAttribute(Person.DatabaseMetaData.MiddleName, _prescribeService.Scrub(supervisingProvider.Person.MiddleName)),
                                                                                         new XAttribute(Person.DatabaseMetaData.Prefix, _prescribeService.Scrub(supervisingProvider.Person.Prefix)),
                                                                                         new XAttribute(Person.DatabaseMetaData.Suffix, _prescribeService.Scrub(supervisingProvider.Person.Suffix)),
                                                                                         new XAttribute(Address.DatabaseMetaData.Address1, _prescribeService.Scrub(supervisingProvider.Person.Address1.Address1)),
                                                                                         new XAttribute(Address.DatabaseMetaData.Address2, _prescribeService.Scrub(supervisingProvider.Person.Address1.Address2)),
                                                                                         new XAttribute(Address.DatabaseMetaData.City, _prescribeService.Scrub(supervisingProvider.Person.Address1.City)),
                                                                                         new XAttribute(Address.DatabaseMetaData.State, _prescribeService.Scrub(supervisingProvider.Person.Address1.State)),
                                                                                         new XAttribute(Address.DatabaseMetaData.Zip, _prescribeService.Scrub(supervisingProvider.Person.Address1.Zip)),
                                                                                         new XAttribute(Address.DatabaseMetaData.Country, _prescribeService.Scrub(RxMessageCodes.SurescriptsCountryCode(supervisingProvider.Person.Address1.Country))),
                                                                                         new XAttribute(Phone.DatabaseMetaData.DbTableName + 1, _prescribeService.Scrub(supervisingProvider.Person.Phone1.PhoneNumber)),
                                                                                         new XAttribute(Phone.DatabaseMetaData.PhoneType + 1, _prescribeService.Scrub(supervisingProvider.Person.Phone1.PhoneType)),
                                                                                         new XAttribute(Phone.DatabaseMetaData.DbTableName + 2, _prescribeService.Scrub(supervisingProvider.Person.Phone2.PhoneNumber)),
                                                                                         new XAttribute(Phone.DatabaseMetaData.PhoneType + 2, _prescribeService.Scrub(supervisingProvider.Person.Phone2.PhoneType)),
                                                                                         new XAttribute(Phone.DatabaseMetaData.DbTableName + 3, _prescribeService.Scrub(supervisingProvider.Person.Phone3.PhoneNumber)),
                                                                                         new XAttribute(Phone.DatabaseMetaData.PhoneType + 3, _prescribeService.Scrub(supervisingProvider.Person.Phone3.PhoneType)),
                                                                                         new XAttribute(Phone.DatabaseMetaData.DbTableName + 4, _prescribeService.Scrub(supervisingProvider.Person.Phone4.PhoneNumber)),
                                                                                         new XAttribute(Phone.DatabaseMetaData.PhoneType + 4, _prescribeService.Scrub(supervisingProvider.Person.Phone4.PhoneType)),
                                                                                         new XAttribute(Provider.DatabaseMetaData.NPI, _prescribeService.Scrub(supervisingProvider.NPI)),
                                                                                         new XAttribute(Provider.DatabaseMetaData.DEA, _prescribeService.Scrub(supervisingProvider.DEA)),
                                                                                         new XAttribute(Provider.DatabaseMetaData.UPIN, _prescribeService.Scrub(supervisingProvider.UPIN)),
                                                                                         new XAttribute(Provider.DatabaseMetaData.CTP, _prescribeService.Scrub(supervisingProvider.CTP)),
                                                                                         new XAttribute(Provider.DatabaseMetaData.ParticipantID, _prescribeService.Scrub(supervisingProvider.ParticipantID))) : null,

                                              //SupervisingProviderDirectory
                                              supervisingProviderDirectory != null ? new XElement("SupervisingProviderDirectory",
                                                                                                  new XAttribute(ProviderDirectory.DatabaseMetaData.ProviderDirectoryUid, _prescribeService.Scrub(supervisingProviderDirectory.ProviderDirectoryUid)),
                                                                                                  new XAttribute(ProviderDirectory.DatabaseMetaData.ServiceLevel, _prescribeService.Scrub(supervisingProviderDirectory.ServiceLevel)),
                                                                                                  new XAttribute(ProviderDirectory.DatabaseMetaData.DefaultLocationServiceLevel, _prescribeService.Scrub(supervisingProviderDirectory.DefaultLocationServiceLevel)),
                                                                                                  new XAttribute(ProviderDirectory.DatabaseMetaData.ActiveStartTime, _prescribeService.Scrub(supervisingProviderDirectory.ActiveStartTime)),
                                                                                                  new XAttribute(ProviderDirectory.DatabaseMetaData.ActiveEndTime, _prescribeService.Scrub(supervisingProviderDirectory.ActiveEndTime)),

                                                                                                  new XAttribute(ProviderDirectory.DatabaseMetaData.SpecialtyID, _prescribeService.Scrub(supervisingProviderDirectory.SpecialtyID)),
                                                                                                  new XAttribute(ProviderDirectory.DatabaseMetaData.InStoreNCPDPID, _prescribeService.Scrub(supervisingProviderDirectory.InStoreNCPDPID)),
                                                                                                  new XAttribute(ProviderDirectory.DatabaseMetaData.SPI, _prescribeService.Scrub(supervisingProviderDirectory.SPI)),
                                                                                                  new XAttribute(ProviderDirectory.DatabaseMetaData.FileID, _prescribeService.Scrub(supervisingProviderDirectory.FileID)),
                                                                                                  new XAttribute(ProviderDirectory.DatabaseMetaData.StateLicenseNumber, _prescribeService.Scrub(supervisingProviderDirectory.StateLicenseNumber)),
                                                                                                  new XAttribute(ProviderDirectory.DatabaseMetaData.MedicareNumber, _prescribeService.Scrub(supervisingProviderDirectory.MedicareNumber)),
                                                                                                  new XAttribute(ProviderDirectory.DatabaseMetaData.MedicaidNumber, _prescribeService.Scrub(supervisingProviderDirectory.MedicaidNumber)),
                                                                                                  new XAttribute(ProviderDirectory.DatabaseMetaData.DentistLicenseNumber, _prescribeService.Scrub(supervisingProviderDirectory.DentistLicenseNumber)),
                                                                                                  new XAttribute(ProviderDirectory.DatabaseMetaData.UPIN, _prescribeService.Scrub(supervisingProviderDirectory.UPIN)),
                                                                                                  new XAttribute(ProviderDirectory.DatabaseMetaData.PPONumber, _prescribeService.Scrub(supervisingProviderDirectory.PPONumber)),
                                                                                                  new XAttribute(ProviderDirectory.DatabaseMetaData.DEANumber, _prescribeService.Scrub(supervisingProviderDirectory.DEANumber)),
                                                                                                  new XAttribute(ProviderDirectory.DatabaseMetaData.SocialSecurity, _prescribeService.Scrub(supervisingProviderDirectory.SocialSecurity)),
                                                                                                  new XAttribute(ProviderDirectory.DatabaseMetaData.NPI, _prescribeService.Scrub(supervisingProviderDirectory.NPI)),
                                                                                                  new XAttribute(ProviderDirectory.DatabaseMetaData.PriorAuthorization, _prescribeService.Scrub(supervisingProviderDirectory.PriorAuthorization)),
                                                                                                  new XAttribute(ProviderDirectory.DatabaseMetaData.MutuallyDefined, _prescribeService.Scrub(supervisingProviderDirectory.MutuallyDefined)),

                                                                                                  new XAttribute(ProviderDirectory.DatabaseMetaData.ClinicName, _prescribeService.Scrub(supervisingProviderDirectory.ClinicName)),
                                                                                                  new XAttribute(ProviderDirectory.DatabaseMetaData.LastName, _prescribeService.Scrub(supervisingProviderDirectory.LastName)),
                                                                                                  new XAttribute(ProviderDirectory.DatabaseMetaData.FirstName, _prescribeService.Scrub(supervisingProviderDirectory.FirstName)),
                                                                                                  new XAttribute(ProviderDirectory.DatabaseMetaData.MiddleName, _prescribeService.Scrub(supervisingProviderDirectory.MiddleName)),
                                                                                                  new XAttribute(ProviderDirectory.DatabaseMetaData.Suffix, _prescribeService.Scrub(supervisingProviderDirectory.Suffix)),
                                                                                                  new XAttribute(ProviderDirectory.DatabaseMetaData.Prefix, _prescribeService.Scrub(supervisingProviderDirectory.Prefix)),
                                                                                                  new XAttribute(ProviderDirectory.DatabaseMetaData.SpecialtyQualifier, _prescribeService.Scrub(supervisingProviderDirectory.SpecialtyQualifier)),
                                                                                                  new XAttribute(ProviderDirectory.DatabaseMetaData.SpecialtyCode, _prescribeService.Scrub(supervisingProviderDirectory.SpecialtyCode)),

                                                                                                  new XAttribute(ProviderDirectory.DatabaseMetaData.Address1, _prescribeService.Scrub(supervisingProviderDirectory.Address.Address1)),
                                                                                                  new XAttribute(ProviderDirectory.DatabaseMetaData.Address2, _prescribeService.Scrub(supervisingProviderDirectory.Address.Address2)),
                                                                                                  new XAttribute(ProviderDirectory.DatabaseMetaData.City, _prescribeService.Scrub(supervisingProviderDirectory.Address.City)),
                                                                                                  new XAttribute(ProviderDirectory.DatabaseMetaData.State, _prescribeService.Scrub(supervisingProviderDirectory.Address.State)),
                                                                                                  new XAttribute(ProviderDirectory.DatabaseMetaData.Zip, _prescribeService.Scrub(supervisingProviderDirectory.Address.Zip)),
                                                                                                  new XAttribute(ProviderDirectory.DatabaseMetaData.Country, _prescribeService.Scrub(RxMessageCodes.SurescriptsCountryCode(supervisingProviderDirectory.Address.Country))),
                                                                                                  new XAttribute(ProviderDirectory.DatabaseMetaData.Email, _prescribeService.Scrub(supervisingProviderDirectory.Email)),
                                                                                                  new XAttribute(Phone.DatabaseMetaData.DbTableName + 1, _prescribeService.Scrub(supervisingProviderDirectory.Phone1.PhoneNumber)),
                                                                                                  new XAttribute(Phone.DatabaseMetaData.PhoneType + 1, _prescribeService.Scrub(supervisingProviderDirectory.Phone1.PhoneType)),
                                                                                                  new XAttribute(Phone.DatabaseMetaData.DbTableName + 2, _prescribeService.Scrub(supervisingProviderDirectory.Phone2.PhoneNumber)),
                                                                                                  new XAttribute(Phone.DatabaseMetaData.PhoneType + 2, _prescribeService.Scrub(supervisingProviderDirectory.Phone2.PhoneType)),
                                                                                                  new XAttribute(Phone.DatabaseMetaData.DbTableName + 3, _prescribeService.Scrub(supervisingProviderDirectory.Phone3.PhoneNumber)),
                                                                                                  new XAttribute(Phone.DatabaseMetaData.PhoneType + 3, _prescribeService.Scrub(supervisingProviderDirectory.Phone3.PhoneType)),
                                                                                                  new XAttribute(Phone.DatabaseMetaData.DbTableName + 4, _prescribeService.Scrub(supervisingProviderDirectory.Phone4.PhoneNumber)),
                                                                                                  new XAttribute(Phone.DatabaseMetaData.PhoneType + 4, _prescribeService.Scrub(supervisingProviderDirectory.Phone4.PhoneType)),
                                                                                                  new XAttribute(Phone.DatabaseMetaData.DbTableName + 5, _prescribeService.Scrub(supervisingProviderDirectory.Phone5.PhoneNumber)),
                                                                                                  new XAttribute(Phone.DatabaseMetaData.PhoneType + 5, _prescribeService.Scrub(supervisingProviderDirectory.Phone5.PhoneType)),
                                                                                                  new XAttribute(Phone.DatabaseMetaData.DbTableName + 6, _prescribeService.Scrub(supervisingProviderDirectory.Phone6.PhoneNumber)),
                                                                                                  new XAttribute(Phone.DatabaseMetaData.PhoneType + 6, _prescribeService.Scrub(supervisingProviderDirectory.Phone6.PhoneType)),
                                                                                                  new XAttribute(Phone.DatabaseMetaData.DbTableName + 7, _prescribeService.Scrub(supervisingProviderDirectory.Phone7.PhoneNumber)),
                                                                                                  new XAttribute(Phone.DatabaseMetaData.PhoneType + 7, _prescribeService.Scrub(supervisingProviderDirectory.Phone7.PhoneType)),
                                                                                                  new XAttribute(Phone.DatabaseMetaData.DbTableName + 8, _prescribeService.Scrub(supervisingProviderDirectory.Phone8.PhoneNumber)),
                                                                                                  new XAttribute(Phone.DatabaseMetaData.PhoneType + 8, _prescribeService.Scrub(supervisingProviderDirectory.Phone8.PhoneType)),

                                                                                                  new XAttribute(ProviderDirectory.DatabaseMetaData.DEAAuthorizingName, _prescribeService.Scrub(supervisingProviderDirectory.DEAAuthorizingName)),
                                                                                                  new XAttribute(ProviderDirectory.DatabaseMetaData.DirectAddress, _prescribeService.Scrub(supervisingProviderDirectory.DirectAddress)),
                                                                                                  new XAttribute(ProviderDirectory.DatabaseMetaData.OrganizationID, _prescribeService.Scrub(supervisingProviderDirectory.OrganizationID)),
                                                                                                  new XAttribute(ProviderDirectory.DatabaseMetaData.Data2000WaiverID, _prescribeService.Scrub(supervisingProviderDirectory.Data2000WaiverID)),
                                                                                                  new XAttribute(ProviderDirectory.DatabaseMetaData.HIN, _prescribeService.Scrub(supervisingProviderDirectory.HIN)),
                                                                                                  new XAttribute(ProviderDirectory.DatabaseMetaData.REMSHealthcareProviderEnrollmentID, _prescribeService.Scrub(supervisingProviderDirectory.REMSHealthcareProviderEnrollmentID)),
                                                                                                  new XAttribute(ProviderDirectory.DatabaseMetaData.StateControlSubstanceNumber, _prescribeService.Scrub(supervisingProviderDirectory.StateControlSubstanceNumber)),
                                                                                                  new XAttribute(ProviderDirectory.DatabaseMetaData.CertificateToPrescribe, _prescribeService.Scrub(supervisingProviderDirectory.CertificateToPrescribe))) : null,

                                              //AuthorityPrescriber
                                              authorityPrescriber != null ? new XElement("AuthorizingPrescriberAgent",
                                                                                  new XAttribute(Person.DatabaseMetaData.PersonUid, _prescribeService.Scrub(authorityPrescriber.PersonUid)),
                                                                                  new XAttribute(Person.MetaData.FullName, _prescribeService.Scrub(authorityPrescriber.FullName)),
                                                                                  new XAttribute(Person.DatabaseMetaData.FirstName, _prescribeService.Scrub(authorityPrescriber.FirstName)),
                                                                                  new XAttribute(Person.DatabaseMetaData.LastName, _prescribeService.Scrub(authorityPrescriber.LastName)),
                                                                                  new XAttribute(Person.DatabaseMetaData.MiddleName, _prescribeService.Scrub(authorityPrescriber.MiddleName)),
                                                                                  new XAttribute(Person.DatabaseMetaData.Prefix, _prescribeService.Scrub(authorityPrescriber.Prefix)),
                                                                                  new XAttribute(Person.DatabaseMetaData.Suffix, _prescribeService.Scrub(authorityPrescriber.Suffix)),
                                                                                  new XAttribute(Address.DatabaseMetaData.Address1, _prescribeService.Scrub(authorityPrescriber.Address1.Address1)),
                                                                                  new XAttribute(Address.DatabaseMetaData.Address2, _prescribeService.Scrub(authorityPrescriber.Address1.Address2)),
                                                                                  new XAttribute(Address.DatabaseMetaData.City, _prescribeService.Scrub(authorityPrescriber.Address1.City)),
                                                                                  new XAttribute(Address.DatabaseMetaData.State, _prescribeService.Scrub(authorityPrescriber.Address1.State)),
                                                                                  new XAttribute(Address.DatabaseMetaData.Zip, _prescribeService.Scrub(authorityPrescriber.Address1.Zip)),
                                                                                  new XAttribute(Address.DatabaseMetaData.Country, _prescribeService.Scrub(RxMessageCodes.SurescriptsCountryCode(authorityPrescriber.Address1.Country))),
                                                                                  new XAttribute(Phone.DatabaseMetaData.DbTableName + 1, _prescribeService.Scrub(authorityPrescriber.Phone1.PhoneNumber)),
                                                                                  new XAttribute(Phone.DatabaseMetaData.PhoneType + 1, _prescribeService.Scrub(authorityPrescriber.Phone1.PhoneType)),
                                                                                  new XAttribute(Phone.DatabaseMetaData.DbTableName + 2, _prescribeService.Scrub(authorityPrescriber.Phone2.PhoneNumber)),
                                                                                  new XAttribute(Phone.DatabaseMetaData.PhoneType + 2, _prescribeService.Scrub(authorityPrescriber.Phone2.PhoneType)),
                                                                                  new XAttribute(Phone.DatabaseMetaData.DbTableName + 3, _prescribeService.Scrub(authorityPrescriber.Phone3.PhoneNumber)),
                                                                                  new XAttribute(Phone.DatabaseMetaData.PhoneType + 3, _prescribeService.Scrub(authorityPrescriber.Phone3.PhoneType)),
                                                                                  new XAttribute(Phone.DatabaseMetaData.DbTableName + 4, _prescribeService.Scrub(authorityPrescriber.Phone4.PhoneNumber)),
                                                                                  new XAttribute(Phone.DatabaseMetaData.PhoneType + 4, _prescribeService.Scrub(authorityPrescriber.Phone4.PhoneType)))
                                                                                  : null,

                                              //ServiceSite,
                                              serviceSite != null ? new XElement("ServiceSite",
                                                                              new XAttribute(ListServiceSite.DatabaseMetaData.ServiceSiteUid, _prescribeService.Scrub(serviceSite.ServiceSiteUid)),
                                                                              new XAttribute(Address.DatabaseMetaData.Address1, _prescribeService.Scrub(serviceSite.Address.Address1)),
                                                                              new XAttribute(Address.DatabaseMetaData.Address2, _prescribeService.Scrub(serviceSite.Address.Address2)),
                                                                              new XAttribute(Address.DatabaseMetaData.City, _prescribeService.Scrub(serviceSite.Address.City)),
                                                                              new XAttribute(Address.DatabaseMetaData.State, _prescribeService.Scrub(serviceSite.Address.State)),
                                                                              new XAttribute(Address.DatabaseMetaData.Zip, _prescribeService.Scrub(serviceSite.Address.Zip)),
                                                                              new XAttribute(Address.DatabaseMetaData.Country, _prescribeService.Scrub(RxMessageCodes.SurescriptsCountryCode(serviceSite.Address.Country))),
                                                                              new XAttribute(Phone.DatabaseMetaData.DbTableName + 1, _prescribeService.Scrub(serviceSite.Phone1.PhoneNumber)),
                                                                              new XAttribute(Phone.DatabaseMetaData.PhoneType + 1, _prescribeService.Scrub(serviceSite.Phone1.PhoneType)),
                                                                              new XAttribute(Phone.DatabaseMetaData.DbTableName + 2, _prescribeService.Scrub(serviceSite.Phone2.PhoneNumber)),
                                                                              new XAttribute(Phone.DatabaseMetaData.PhoneType + 2, _prescribeService.Scrub(serviceSite.Phone2.PhoneType)),
                                                                              new XAttribute(Phone.DatabaseMetaData.DbTableName + 3, _prescribeService.Scrub(serviceSite.Phone3.PhoneNumber)),
                                                                              new XAttribute(Phone.DatabaseMetaData.PhoneType + 3, _prescribeService.Scrub(serviceSite.Phone3.PhoneType)),
                                                                              new XAttribute(Phone.DatabaseMetaData.DbTableName + 4, _prescribeService.Scrub(serviceSite.Phone4.PhoneNumber)),
                                                                              new XAttribute(Phone.DatabaseMetaData.PhoneType + 4, _prescribeService.Scrub(serviceSite.Phone4.PhoneType))) : null,

                                              //PracticeSettings,
                                              practiceSettings != null ? new XElement("PracticeSettings",
                                                                              new XAttribute(PracticeSettings.DatabaseMetaData.PracticeSettingsUid, _prescribeService.Scrub(practiceSettings.PracticeSettingsUid)),
                                                                              new XAttribute("Practice", _prescribeService.Scrub(practiceSettings.Name)),
                                                                              new XAttribute(Address.DatabaseMetaData.Address1, _prescribeService.Scrub(practiceSettings.MainAddress.Address1)),
                                                                              new XAttribute(Address.DatabaseMetaData.Address2, _prescribeService.Scrub(practiceSettings.MainAddress.Address2)),
                                                                              new XAttribute(Address.DatabaseMetaData.City, _prescribeService.Scrub(practiceSettings.MainAddress.City)),
                                                                              new XAttribute(Address.DatabaseMetaData.State, _prescribeService.Scrub(practiceSettings.MainAddress.State)),
                                                                              new XAttribute(Address.DatabaseMetaData.Zip, _prescribeService.Scrub(practiceSettings.MainAddress.Zip)),
                                                                              new XAttribute(Address.DatabaseMetaData.Country, _prescribeService.Scrub(RxMessageCodes.SurescriptsCountryCode(practiceSettings.MainAddress.Country))),
                                                                              new XAttribute(Phone.DatabaseMetaData.DbTableName, _prescribeService.Scrub(practiceSettings.MainPhone.PhoneNumber)),
                                                                              new XAttribute(Phone.DatabaseMetaData.PhoneType, _prescribeService.Scrub(practiceSettings.MainPhone.PhoneType))) : null,

                                              //TransmissionConfiguration,
                                              transmitConfiguration != null ? new XElement("TransmissionConfiguration",
                                                                              new XAttribute(TransmissionConfiguration.DatabaseMetaData.TransmissionConfigurationUid, _prescribeService.Scrub(SystemGuid.eRxWSMessageType_cancel_rx)),
                                                                              new XAttribute(TransmissionConfiguration.DatabaseMetaData.NorsaviaClientID, _prescribeService.Scrub(transmitConfiguration.NorsaviaClientID)),
                                                                              new XAttribute(TransmissionConfiguration.DatabaseMetaData.NorsaviaMachineID, _prescribeService.Scrub(transmitConfiguration.NorsaviaMachineID)),
                                                                              new XAttribute(TransmissionConfiguration.DatabaseMetaData.NorsaviaInboundConnectionID, _prescribeService.Scrub(transmitConfiguration.NorsaviaInboundConnectionID)),
                                                                              new XAttribute(TransmissionConfiguration.DatabaseMetaData.NorsaviaOutboundConnectionID, _prescribeService.Scrub(transmitConfiguration.NorsaviaOutboundConnectionID)),
                                                                              new XAttribute(TransmissionConfiguration.DatabaseMetaData.NorsaviaUsername, _prescribeService.Scrub(transmitConfiguration.NorsaviaUsername)),
                                                                              new XAttribute(TransmissionConfiguration.DatabaseMetaData.NorsaviaPassword, _prescribeService.Scrub(transmitConfiguration.NorsaviaPassword))) : null));

            // Returns the finished document with a Results root. Nothing has been persisted or
            // transmitted at this point, and none of the loaded entities have been changed.
            return doc;
        }
    }
}
