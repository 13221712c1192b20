/*
 * Decides whether a medication order qualifies for a patient text-message notification, picks the
 * patient phone number to text, queues the notification after a pharmacy response, and builds the
 * XML payload that describes it. Eligibility runs from checks on the RelVisitMedication record to
 * an integration-partner lookup, then a provider opt-out list in that partner's XML settings, then
 * a patient consent check. The consent result is held in a one-patient cache on the instance.
 * Phone selection strips the patient's four stored phones to digits, asks a remote service through
 * NorsaviaClientUtil which numbers accept SMS, and prefers cell, then home, then any type. The
 * three Process...Response entry points load a transmission record, resolve the medication and
 * hand it to one shared queuing routine. That routine assigns a grouping uid and creates a
 * TransmissionOutbound row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;
using cyviRix.Framework.Context;
using cyviRix.Framework.Interfaces;
using cyviRix.FrameworkBO.Services.NCPDP;
using cyviRix.FrameworkBO.Util;
using cyviRix.Prm.BusinessObject;
using static cyviRix.Prm.BusinessObject.MessageRxRefillData;
using cyviRix.Framework.Xml;
using System.Text.RegularExpressions;
using static cyviRix.Prm.BusinessObject.MessageChangeRxData;
using cyviRix.Prm.BusinessObject.NonEntityObjects.DrFirst;
using cyviRix.Prm.BusinessObject.NonEntityObjects.DrFirst.LinkAPI;
using cyviRix.Framework.Util;
using Neo.Core;
using Neo.Core.Qualifiers;
using cyviRix.Prm.BusinessObject.NonEntityObjects.NCPDP.Script;
using Neo.Framework;

namespace cyviRix.FrameworkBO.Services.DrFirst
{
    /// <summary>
    /// Instances hold state: a one-patient consent cache and a client that is created on first use.
    /// A consent answer for a patient therefore stays fixed on the instance until a different
    /// patient is checked or ClearPatientConsentObtainedCache is called, even if the consent table
    /// changes in between.
    /// </summary>
    public class PatientRxNotificationService : IPatientRxNotificationService
    {
        #region Constructor, Initialize

        /// <summary>
        /// Provides the Scrub formatting for every payload value, the refill and change item
        /// lookups used by the response handlers, observation values and free-text SIG detection;
        /// only the private constructor assigns it.
        /// </summary>
        private IPrescribeService _prescribeService;
        /// <summary>
        /// Backing field for NorsaviaClientUtil; it stays null until the property is first read or
        /// a caller assigns a client through the setter.
        /// </summary>
        private INorsaviaClientUtil _norsaviaClientUtil;
        /// <summary>
        /// Cached consent answer; it is meaningful only for the patient uid currently stored in
        /// _consentPatientUid, and the two are always written together.
        /// </summary>
        private bool _consentObtained;

        /// <summary>
        /// Chains to the private constructor with a new PrescribeService, so each instance built
        /// this way gets its own PrescribeService rather than a shared one.
        /// </summary>
        public PatientRxNotificationService() : this(new PrescribeService())
        {
        }

        /// <summary>
        /// Key of the one-entry consent cache. It starts as Guid.Empty while _consentObtained
        /// starts as false, so a consent lookup for an empty patient uid before any other call
        /// already returns false straight from the cache.
        /// </summary>
        private Guid _consentPatientUid = Guid.Empty;

        /// <summary>
        /// Takes the concrete PrescribeService rather than the interface; since it is private,
        /// callers outside the class can only get the public constructor's fresh PrescribeService.
        /// </summary>
        private PatientRxNotificationService(PrescribeService prescribeService)
        {
            // Stored once; nothing else in the class reassigns this field.
            _prescribeService = prescribeService;
        }

        #endregion Constructor, Initialize

        #region Properties

        /// <summary>
        /// Messaging client used by CheckSMSCapabilities for the synchronous request to the
        /// PatientRxNotification channel.
        /// </summary>
        public INorsaviaClientUtil NorsaviaClientUtil
        {
            // Lazy read: the same client instance is returned on every later read until the setter
            // replaces it.
            get
            {
                // Created only when no client has been assigned or created yet.
                if (_norsaviaClientUtil == null)
                {
                    // Default client; a value set through the setter beforehand prevents this
                    // construction.
                    _norsaviaClientUtil = new NorsaviaClientUtil();
                }

                // Returns whichever client is current, whether injected or created here.
                return _norsaviaClientUtil;
            }
            // Replaces the client for all later calls; assigning null makes the next read create a
            // new NorsaviaClientUtil.
            set
            {
                // No validation here; a null value is accepted and handled by the lazy getter on
                // the next read.
                _norsaviaClientUtil = value;
            }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// True when the provider uid appears in the Guid attribute of a Provider element in the
        /// partner's additional outbound XML. Missing XML or a null provider uid means no opt-out.
        /// The XML is parsed again on every call. If the XML is malformed, XDocument.Parse throws,
        /// and the exception reaches the PatientRxNotificationIsActive caller.
        /// </summary>
        private bool IsProviderOptedOutOfRecommendations(string additionalOutboundXML, Guid? providerUid)
        {
            // A partner with no settings XML has no opt-out list, so every provider is treated as
            // opted in.
            if (string.IsNullOrEmpty(additionalOutboundXML))
            {
                // False here lets PatientRxNotificationIsActive go on to the consent check.
                return false;
            }

            // Without a provider uid there is nothing to match, so the method reports no opt-out;
            // the three-argument PatientRxNotificationIsActive has already rejected an empty
            // provider before calling here.
            if (!providerUid.HasValue)
            {
                // Same result as an empty settings string.
                return false;
            }

            // <Settings>
            //   <ProviderOptOut>
            //     <Provider Guid="..." />
            //	</ProviderOptOut>
            //</Settings>
            XDocument xDoc = XDocument.Parse(additionalOutboundXML);
            List<Guid> providerUidList = new List<Guid>();
            // Selects the Provider elements under ProviderOptOut beneath the root element; they
            // are checked in document order, and the first match ends the search.
            IEnumerable<XElement> xelList = xDoc.XPathSelectElements("settings/ProviderOptOut/Provider");
            // An empty selection, for example settings XML without a ProviderOptOut element, falls
            // through to false after the loop.
            foreach (XElement xel in xelList)
            {
                // A Provider element without a Guid attribute yields the empty-string default and
                // is skipped by the test below.
                string guid = XUtil.GetAttributeValue<string>(xel, "Guid", "");
                // Substring test against providerUid.ToString(), which for a Guid? holding a value
                // gives the lowercase hyphenated form. An attribute that contains that text
                // anywhere still matches, for example with surrounding spaces or several ids in
                // one value. Text in another letter case or without hyphens does not match,
                // because Contains is ordinal.
                if (!string.IsNullOrEmpty(guid) && guid.Contains(providerUid.ToString()))
                {
                    // One matching element is enough to opt the provider out of notifications.
                    return true;
                }
            }

            // No Provider element named this provider.
            return false;
        }

        /// <summary>
        /// Resets the cache to its starting state. The next IsPatientConsentObtained call for any
        /// non-empty patient then queries the consent table again, while Guid.Empty still maps to
        /// false.
        /// </summary>
        public void ClearPatientConsentObtainedCache()
        {
            // Guid.Empty as the key means no real patient is cached, because patient lookups with
            // an empty uid are answered false anyway.
            _consentPatientUid = Guid.Empty;
            // Kept consistent with the reset key, so a cache hit on Guid.Empty returns false.
            _consentObtained = false;
        }

        /// <summary>
        /// Decides consent for a patient under the given partner. The tests run in this order: no
        /// partner gives false. A partner that does not require consent gives true, and the cache
        /// is not touched. Otherwise the cached answer is reused when the patient uid matches the
        /// cache key. If not, the partner's consent row for the patient is read and the result is
        /// stored. The cache key is only the patient uid, so a second partner checked for the same
        /// patient receives the first partner's stored answer.
        /// </summary>
        private bool IsPatientConsentObtained(
            ListIntegrationPartner ip,
            Guid patientUid)
        {
            // A missing partner, for example when the system partner row is not found in
            // GeneratePatientRxNotificationRequest, counts as no consent.
            if (ip == null)
            {
                return false;
            }

            // Partners without a consent requirement allow notifications for every patient,
            // including an empty patient uid.
            if (!ip.ConsentRequired)
            {
                return true;
            }

            // Cache hit: the same patient was last evaluated under a consent-requiring partner, so
            // the stored answer is returned without a query.
            if (_consentPatientUid == patientUid)
            {
                return _consentObtained;
            }

            // The key is updated before the answer is computed. Every path below writes
            // _consentObtained, so the key and the value stay in step.
            _consentPatientUid = patientUid;

            // An empty patient uid never has consent; it is stored as the cached answer for
            // Guid.Empty.
            if (patientUid == Guid.Empty)
            {
                _consentObtained = false;
                return _consentObtained;
            }

            // Consent rows are looked up per partner and patient through the medication's own
            // ObjectContext.
            var consentFactory = new RelHL7PartnerPatientConsentFactory(ip.Context);
            // Only the first matching row is considered; if several rows exist for the same
            // partner and patient, the others are ignored.
            var consentRecord = consentFactory.FindFirst(
                "IntegrationPartnerUid = {0} and PatientUid = {1}",
                ip.IntegrationPartnerUid,
                patientUid);

            // With sharing protection on, a consent row whose ProtectionIndicator is exactly "Y"
            // is required. A missing row, a null, or any other value (including lowercase "y")
            // gives false before the agreement tests run.
            if (ip.ConsentSharingProtection)
            {
                // The null check runs first, so a missing row short-circuits and
                // ProtectionIndicator is never read on null.
                if (consentRecord == null || consentRecord.ProtectionIndicator != "Y")
                {
                    _consentObtained = false;
                    return _consentObtained;
                }
            }

            // A missing recorded agreement counts as consent when the partner's ConsentStatus is
            // 1. This covers both a missing row (the null-conditional yields null) and a row whose
            // ConsentAgreedNull is null. With any other ConsentStatus, those cases fall through to
            // false.
            if (consentRecord?.ConsentAgreedNull == null && ip.ConsentStatus == 1)
            {
                // Default consent from the partner setting; it is cached like an explicit
                // agreement.
                _consentObtained = true;
                return _consentObtained;
            }

            // Only a row that exists can supply an explicit agreement.
            if (consentRecord != null)
            {
                // An explicit recorded value decides: agreed gives true. A recorded disagreement
                // falls through to false even when ConsentStatus is 1, because the branch above
                // only fires when the value is null.
                if (consentRecord.ConsentAgreedNull != null && consentRecord.ConsentAgreed)
                {
                    _consentObtained = true;
                    return _consentObtained;
                }
            }

            // Reached when sharing protection passed or was off, no null-agreement default
            // applied, and no explicit agreement exists.
            _consentObtained = false;
            return _consentObtained;
        }

        /// <summary>
        /// Asks the PatientRxNotification service which of the given numbers can receive SMS and
        /// returns the capable ones in the order the service lists them. The round trip is
        /// synchronous. Any exception is logged under the eRxService logger and turned into an
        /// empty list, including a null list, a send failure, bad Base64 or XML that will not
        /// parse. Callers therefore see a failure and "no capable phone" the same way.
        /// </summary>
        public List<string> CheckSMSCapabilities(PRMServerContext prmServerContext, List<string> phoneNumbers)
        {
            try
            {
                // An empty input skips the network call entirely; a null list throws here and ends
                // up in the catch below.
                if (phoneNumbers.Count == 0)
                {
                    return new List<string>();
                }
                // The root carries export version attributes 1.1. One Phone element is appended
                // per input number, so ["1234567890"] yields a CheckSMSCapabilities element
                // holding Phone Number="1234567890". Duplicate numbers are sent as given.
                XDocument contents = XDocument.Parse("<CheckSMSCapabilities  exportMajorVersion='1' exportMinorVersion='1' />");
                contents.Root.Add(
                    phoneNumbers.Select(phoneNumber => new XElement("Phone", new XAttribute("Number", phoneNumber))));

                // A new RequestId is generated for each call; it is only sent, and the response is
                // not compared against it here.
                string requestId = Guid.NewGuid().ToString();
                XDocument requestDoc = XDocument.Parse("<request/>");
                // The contents XML is added as a string, so it travels as escaped text inside the
                // contents element rather than as child elements. The action element names the
                // remote handler for the capability check.
                requestDoc.Root.Add(
                    new XElement("action", "PatientRxNotificationCheckSMSRequest.eRxService"),
                    new XElement("RequestId", requestId),
                    new XElement("contents", contents.ToString()));

                // Blocks until the remote reply arrives; the channel name is the same
                // "PatientRxNotification" string used as the TransmissionType when queuing.
                string response = NorsaviaClientUtil.SendSyncNorsaviaMessage(
                    prmServerContext,
                    "PatientRxNotification",
                    requestDoc.ToString());

                // The outer reply is an XML envelope; its /response/contents text holds the real
                // body in Base64.
                XDocument responseDoc = XDocument.Parse(response);
                // The decoded text is a second XML document. A missing contents element yields the
                // empty-string default before decoding.
                XDocument bodyDoc = XDocument.Parse(
                    global::FrameworkBO.Util.Base64Tools.Base64Decode(XUtil.GetElementValue<string>(responseDoc, "/response/contents", string.Empty)));
                // The text of /rest/Body in the decoded document is deserialized into a LinkAPI
                // WebResponse, which is then mapped into the typed message below.
                var responseMessage = XElementObjectSerializer.FromXmlString<cyviRix.Prm.BusinessObject.NonEntityObjects.DrFirst.LinkAPI.WebResponse>(
                    XUtil.GetElementValue<string>(bodyDoc, "/rest/Body", string.Empty));
                // The mapping produces a message whose Body lists a capability entry per phone
                // number.
                DrFirstMessage<PhoneCapabilitiesType> drFirstMessage =
                    DrFirstMessageFromLinkAPI<PhoneCapabilitiesType>.MapToDrFirstMessage(
                        responseMessage);

                List<string> phoneNumber2s = new List<string>();
                // A null message, body or capability list gives an empty result instead of
                // throwing.
                if (drFirstMessage?.Body?.SMSCapabilities != null)
                {
                    foreach (SMSCapabilitiesType sms in drFirstMessage.Body.SMSCapabilities)
                    {
                        // Only entries flagged SMSCapable are returned. Numbers are copied exactly
                        // as the service writes them, and callers match them by equality against
                        // their own digits-only strings.
                        if (sms.SMSCapable)
                        {
                            phoneNumber2s.Add(sms.PhoneNumber);
                        }
                    }
                }
                return phoneNumber2s;
            }
            catch (Exception ex)
            {
                // Only the exception message is logged; the stack trace and the phone numbers are
                // not.
                Logging.LogMessage(Logging.GetLogger("eRxService"), $"Error in CheckSMSCapabilities: {ex.Message}");
                return new List<string>();
            }
        }

        /// <summary>
        /// Per-medication gate. It rejects a null, deleted, administered, sample-given or revised
        /// medication and any patient under 18. It then applies the partner, opt-out and consent
        /// checks for the visit's patient and the SIG's prescribing provider. The same four
        /// deletion and SIG flags are also applied as a query filter in
        /// GetPatientRxNotificationRelVisitMedictionList, so keep the two in step when either
        /// changes.
        /// </summary>
        public bool PatientRxNotificationIsActive(RelVisitMedication rvm)
        {
            // A missing record, for example a failed FindObject in ProcessRelVisitMedication, is
            // simply not eligible.
            if (rvm == null)
            {
                return false;
            }
            if (rvm.IsDelete)
            {
                return false;
            }
            // Administered, sample-given and revised SIGs are excluded one after another; any one
            // of them is enough to reject the medication.
            if (rvm.MedicationSIG.IsAdministered)
            {
                return false;
            }
            if (rvm.MedicationSIG.IsSampleGiven)
            {
                return false;
            }
            if (rvm.MedicationSIG.IsRevised)
            {
                return false;
            }

            // AgeInYears below 18 excludes the patient; a patient aged exactly 18 passes.
            if (rvm.Visit.Patient.Person.AgeInYears < 18)
            {
                return false;
            }

            // Hands the record-independent checks the medication's own context, so the partner and
            // consent lookups use the same ObjectContext as the record.
            return PatientRxNotificationIsActive(
                rvm.Context,
                rvm.Visit.PatientUid,
                rvm.MedicationSIG.ProviderUid);
        }

        /// <summary>
        /// True as soon as any entry passes. An empty list gives false, and evaluation stops at the
        /// first passing entry, so later entries' consent lookups are skipped.
        /// </summary>
        public bool PatientRxNotificationIsActive(
            List<RelVisitMedication> rvmList)
        {
            // A null list throws here; callers such as the list overload of
            // GetDefaultSMSPhoneNumber check for null before calling.
            foreach (RelVisitMedication rvm in rvmList)
            {
                if (PatientRxNotificationIsActive(rvm))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Checks that do not depend on the medication record. A provider is required, and the
        /// integration partner identified by
        /// SystemGuid.ListIntegrationPartnerPatientRxNotificationUid must exist and be active. The
        /// provider must not be on the partner's opt-out list, and the patient must have consent.
        /// The partner row is fetched from the given context on every call.
        /// </summary>
        public bool PatientRxNotificationIsActive(
            Neo.Core.ObjectContext objectContext,
            Guid patientUid,
            Guid providerUid)
        {
            // An empty provider uid always means no notification; the list overload of
            // GetDefaultSMSPhoneNumber depends on this when it found no eligible provider.
            if (providerUid == Guid.Empty)
            {
                return false;
            }

            ListIntegrationPartnerFactory ipFactory = new ListIntegrationPartnerFactory(objectContext);
            // The partner is a single system row, not chosen per practice or per provider.
            ListIntegrationPartner ip = ipFactory.FindObject(SystemGuid.ListIntegrationPartnerPatientRxNotificationUid);
            if (ip == null)
            {
                return false;
            }

            // An inactive partner switches the feature off for all patients and providers.
            if (ip.Inactive)
            {
                return false;
            }

            // The opt-out check runs before consent, so an opted-out provider never reads or
            // changes the consent cache.
            if (IsProviderOptedOutOfRecommendations(ip.AdditionalOutboundXML, providerUid))
            {
                return false;
            }

            // The final answer comes from the cached consent logic and can therefore reflect an
            // earlier lookup for the same patient.
            return IsPatientConsentObtained(ip, patientUid);
        }

        /// <summary>
        /// Loads the visit's medications that are not deleted and whose SIG is not administered,
        /// sample-given or revised, newest LastModifiedDate first. It then keeps only those that
        /// pass the full PatientRxNotificationIsActive check. Callers scan this list in order and
        /// stop at the first stored phone number, so the sort decides whose earlier choice wins.
        /// </summary>
        private List<RelVisitMedication> GetPatientRxNotificationRelVisitMedictionList(ObjectContext oc, Guid visitUid)
        {
            List<RelVisitMedication> retval = new List<RelVisitMedication>();
            RelVisitMedicationFactory factory = new RelVisitMedicationFactory(oc);
            // The query repeats the cheap flag filters in the database; the age, partner, opt-out
            // and consent checks can only be applied per row below.
            var findResult = factory.Find("VisitUid = {0} and IsDelete = 0 and MedicationSIG.IsAdministered = 0 and MedicationSIG.IsSampleGiven = 0 and MedicationSIG.IsRevised = 0", visitUid);
            // Sorted in memory after the query returns, descending, so the most recently modified
            // medication is examined first.
            findResult.Sort("LastModifiedDate", Neo.Core.SortDirection.Descending);
            // All rows share the visit's patient, so after the first row, consent comes from the
            // single-patient cache without more queries.
            foreach (RelVisitMedication rvm in findResult)
            {
                if (PatientRxNotificationIsActive(rvm))
                {
                    retval.Add(rvm);
                }
            }

            return retval;
        }

        /// <summary>
        /// Suggests the number to text for one medication. The medication must first pass the
        /// active check. A number already chosen on any eligible medication of the same visit is
        /// reused, searching newest first. If none has a number but one is marked
        /// PatientRxNotificationSMSChecked, null is returned. Otherwise the patient's stored phones
        /// are ranked. Example: medication A (newest, no number, SMS checked) and B (number
        /// "1234567890") gives "1234567890", because the scan reaches B before deciding.
        /// </summary>
        public string GetDefaultSMSPhoneNumber(PRMServerContext serverContext, RelVisitMedication rvm)
        {
            // An ineligible medication gets no suggestion, even if its visit has other eligible
            // medications.
            if (!PatientRxNotificationIsActive(rvm))
            {
                return null;
            }

            // The list can include rvm itself, since it passed the same check just above.
            List<RelVisitMedication> findResult = GetPatientRxNotificationRelVisitMedictionList(rvm.Context, rvm.VisitUid);
            if (findResult.Count > 0)
            {
                bool previouslySent = false;
                foreach (RelVisitMedication rvmItem in findResult)
                {
                    // Returns at the first non-empty stored number, even when earlier items have
                    // already set previouslySent.
                    if (!string.IsNullOrEmpty(rvmItem.eRxRequest.PatientRxNotificationPhoneNumber))
                    {
                        return rvmItem.eRxRequest.PatientRxNotificationPhoneNumber;
                    }

                    // Only a set flag counts; the scan continues in case a later item still has a
                    // number.
                    if (rvmItem.eRxRequest.PatientRxNotificationSMSChecked == true)
                    {
                        previouslySent = true;
                    }
                }

                if (previouslySent)
                {
                    // The user has already cancelled send at least once for this visit
                    return null;
                }
            }

            // Now check default phone number
            return GetDefaultSMSPhoneNumber(serverContext, rvm.Visit.Patient, rvm.MedicationSIG.ProviderUid);
        }

        /// <summary>
        /// Same decision for several medications, possibly from different visits. At least one must
        /// pass the active check. Visits are then scanned in the order their first medication
        /// appears. Within a visit, a stored number is returned at once, and a visit with an
        /// SMS-checked flag but no number returns null without scanning later visits. The fallback
        /// always uses rvmList[0]'s patient and the prescribing provider of the first eligible item
        /// seen.
        /// </summary>
        public string GetDefaultSMSPhoneNumber(
            PRMServerContext serverContext,
            List<RelVisitMedication> rvmList)
        {
            // A null or empty list is rejected before any lookup.
            if (rvmList == null || rvmList.Count == 0)
            {
                return null;
            }

            // Any one eligible medication in the list is enough to continue.
            if (!PatientRxNotificationIsActive(rvmList))
            {
                return null;
            }

            // Distinct visit uids in first-seen order; for example, medications from visits V1,
            // V2, V1 give [V1, V2].
            List<Guid> visitList = new List<Guid>();
            foreach (RelVisitMedication rvm in rvmList)
            {
                if (!visitList.Contains(rvm.VisitUid))
                {
                    visitList.Add(rvm.VisitUid);
                }
            }

            // Stays Guid.Empty when no visit yields eligible items; the patient overload then
            // returns null because its active check rejects an empty provider.
            Guid providerUid = Guid.Empty;
            foreach (Guid visitUid in visitList)
            {
                // The first entry's context is used for every visit's query.
                List<RelVisitMedication> findResult = GetPatientRxNotificationRelVisitMedictionList(rvmList[0].Context, visitUid);
                // A visit without eligible medications contributes neither a number, a flag nor a
                // provider.
                if (findResult.Count == 0)
                {
                    continue;
                }
                {
                    bool previouslySent = false; // The user has already cancelled send at least once for a prescription in this visit
                    foreach (RelVisitMedication rvmItem in findResult)
                    {
                        // Set once, from the first item that passes the active check. The items in
                        // findResult were already filtered by that same check, so this normally
                        // picks the first item of the first visit that has any.
                        if (providerUid == Guid.Empty)
                        {
                            if (PatientRxNotificationIsActive(rvmItem))
                            {
                                providerUid = rvmItem.MedicationSIG.ProviderUid;
                            }
                        }

                        // The first stored number in any visit wins over every later visit and
                        // over the patient's own phones.
                        if (!string.IsNullOrEmpty(rvmItem.eRxRequest.PatientRxNotificationPhoneNumber))
                        {
                            return rvmItem.eRxRequest.PatientRxNotificationPhoneNumber;
                        }

                        // The flag is noted, but the loop keeps looking for a stored number within
                        // this visit.
                        if (rvmItem.eRxRequest.PatientRxNotificationSMSChecked == true)
                        {
                            previouslySent = true;
                        }
                    }

                    // This visit ends the search with null; later visits in visitList are not
                    // examined.
                    if (previouslySent)
                    {
                        return null;
                    }
                }
            }

            // Now check default phone number
            return GetDefaultSMSPhoneNumber(serverContext, rvmList[0].Visit.Patient, providerUid);
        }

        /// <summary>
        /// Ranks the patient's own phones. It proceeds only when the active check passes for this
        /// patient and provider. It collects up to four distinct ten-digit numbers and sends them
        /// to CheckSMSCapabilities. It returns the first SMS-capable cell phone in slot order, else
        /// the first capable home phone, else the first capable number of any type. It returns null
        /// when no number qualifies, or when the capability service fails or reports none.
        /// </summary>
        public string GetDefaultSMSPhoneNumber(PRMServerContext serverContext, Patient patient, Guid providerUid)
        {
            // A null patient gives no suggestion instead of an exception.
            if (patient == null)
            {
                return null;
            }

            // patient.PersonUid serves as the patient uid for the consent lookup.
            if (!PatientRxNotificationIsActive(patient.Context, patient.PersonUid, providerUid))
            {
                return null;
            }

            // The partner is fetched again from the patient's context; the active check above has
            // already required it to exist and be active.
            ListIntegrationPartnerFactory ipFactory = new ListIntegrationPartnerFactory(patient.Context);
            ListIntegrationPartner ip = ipFactory.FindObject(SystemGuid.ListIntegrationPartnerPatientRxNotificationUid);
            if (ip == null)
            {
                return null;
            }
            if (ip.Inactive)
            {
                return null;
            }
            List<string> phoneNumber1s = new List<string>();
            // Maps each kept number to the PhoneTypeUid of the slot it was taken from, for the
            // cell and home passes below.
            Dictionary<string, Guid> phoneTypeDict = new Dictionary<string, Guid>();
            // Walks Phone1 to Phone4 in slot order; that order settles ties between numbers of the
            // same type.
            for (int i = 0; i < 4; i++)
            {
                Phone phone = null;
                if (i == 0)
                {
                    phone = patient.Person.Phone1;
                }
                else if (i == 1)
                {
                    phone = patient.Person.Phone2;
                }
                else if (i == 2)
                {
                    phone = patient.Person.Phone3;
                }
                else if (i == 3)
                {
                    phone = patient.Person.Phone4;
                }

                // Slots with an empty number are skipped without contributing a type.
                if (!string.IsNullOrEmpty(phone.PhoneNumber))
                {
                    // Keeps digits only and requires exactly ten. For example, "(123) 456-7890"
                    // becomes "1234567890" and is kept, while "+1 123 456 7890" becomes
                    // "11234567890" (eleven digits) and is dropped. A number repeated in a later
                    // slot is skipped, so phoneTypeDict holds the type of its earliest slot.
                    string number = Regex.Replace(phone.PhoneNumber, "[^0-9]", "");
                    if (!string.IsNullOrEmpty(number) && number.Length == 10 && !phoneNumber1s.Contains(number))
                    {
                        phoneNumber1s.Add(number);
                        phoneTypeDict.Add(number, phone.PhoneTypeUid);
                    }
                }
            }

            // With no usable number, the remote capability call is not made.
            if (phoneNumber1s.Count == 0)
            {
                return null;
            }

            // The only network call in phone selection; a failure there shows up as an empty list
            // and therefore a null result.
            List<string> smsCapablePhoneNumber1s = CheckSMSCapabilities(serverContext, phoneNumber1s);
            if (smsCapablePhoneNumber1s.Count == 0)
            {
                // No capable number, or a failed check, yields no suggestion.
                return null;
            }

            // first check cell, then home any type as  last resort
            foreach (string phoneNumber in phoneNumber1s)
            {
                // First pass: a capable number whose slot type is SystemGuid.PhoneType_Cell. For
                // slots home "1111111111" and cell "2222222222", both capable, the cell number
                // wins even though it comes later.
                if (smsCapablePhoneNumber1s.Contains(phoneNumber) && phoneTypeDict[phoneNumber] == SystemGuid.PhoneType_Cell)
                {
                    return phoneNumber;
                }
            }

            foreach (string phoneNumber in phoneNumber1s)
            {
                // Second pass: the first capable number stored with type
                // SystemGuid.PhoneType_Home.
                if (smsCapablePhoneNumber1s.Contains(phoneNumber) && phoneTypeDict[phoneNumber] == SystemGuid.PhoneType_Home)
                {
                    return phoneNumber;
                }
            }

            foreach (string phoneNumber in phoneNumber1s)
            {
                // Last pass: the first capable number in slot order, whatever its type.
                if (smsCapablePhoneNumber1s.Contains(phoneNumber))
                {
                    return phoneNumber;
                }
            }

            // Reached when the service reports capable numbers that equal none of the ten-digit
            // strings sent, for example a returned number carrying a country prefix.
            return null;
        }

        /// <summary>
        /// True when the given string equals, character for character, the digits-only form of one
        /// of the patient's four phones. The input is not normalized, so it must already be digits
        /// only. For example, "123-456-7890" is false even if a phone holds that number. Unlike the
        /// ten-digit filter in GetDefaultSMSPhoneNumber, no length rule applies here. Null or empty
        /// input gives false.
        /// </summary>
        public bool ValidatePatientSMSPhoneNumber(Patient patient, string patientRxNotificationPhoneNumber)
        {
            if (string.IsNullOrEmpty(patientRxNotificationPhoneNumber))
            {
                return false;
            }
            Phone phone = null;
            // Checks Phone1 to Phone4 in order and stops at the first match.
            for (int i = 0; i < 4; i++)
            {
                if (i == 0)
                {
                    phone = patient.Person.Phone1;
                }
                else if (i == 1)
                {
                    phone = patient.Person.Phone2;
                }
                else if (i == 2)
                {
                    phone = patient.Person.Phone3;
                }
                else if (i == 3)
                {
                    phone = patient.Person.Phone4;
                }

                if (!string.IsNullOrEmpty(phone.PhoneNumber))
                {
                    // The same digit stripping as in GetDefaultSMSPhoneNumber, so numbers
                    // suggested there validate here.
                    string number = Regex.Replace(phone.PhoneNumber, "[^0-9]", "");
                    if (number == patientRxNotificationPhoneNumber)
                    {
                        return true;
                    }
                }
            }

            // No slot matched, so the number does not belong to this patient's stored phones.
            return false;
        }

        /// <summary>
        /// Shared queuing step for all three response handlers. It queues only when the medication
        /// passes the active check, has a stored notification number, has SendPatientRxNotification
        /// set to true, belongs to a patient aged 18 or older, and has status Transmitted. Any
        /// other status returns false without changes. On success, the grouping uid and
        /// prescription kind are written to the eRxRequest and a TransmissionOutbound row is
        /// created; both are saved in one SaveChanges call.
        /// </summary>
        private bool ProcessRelVisitMedication(
            ObjectContext objectContext, 
            Guid RelVisitMedicationUid,
            string patientRxNotificationPrescriptionKind
            )
        {
            // Uses the handler's ObjectContext, so the later save covers the records loaded here.
            RelVisitMedicationFactory relVisitMedicationfactory = new RelVisitMedicationFactory(objectContext);

            // A uid with no record gives null, which the active check turns into false.
            var rvm = relVisitMedicationfactory.FindObject(RelVisitMedicationUid);

            if (!PatientRxNotificationIsActive(rvm))
            {
                return false;
            }

            // Without a number chosen earlier, there is nowhere to send the text.
            if (string.IsNullOrEmpty(rvm.eRxRequest.PatientRxNotificationPhoneNumber))
            {
                return false;
            }

            // Only an explicit true passes; the user must have opted to send.
            if (rvm.eRxRequest.SendPatientRxNotification != true)
            {
                return false;
            }

            if (rvm.Visit.Patient.Person.AgeInYears < 18)
            {
                return false;
            }

            // Only a medication already transmitted to the pharmacy is queued; every other status
            // falls through to the final false.
            if (rvm.Status == RelVisitMedication.Statuss.Transmitted)
            {
                // Maybe already sent
                TransmissionOutboundFactory outFactory = new TransmissionOutboundFactory(rvm.Context);
                // An existing outbound row of type PatientRxNotification for this medication means
                // it was already queued, so a repeated response does not queue a second one.
                TransmissionOutbound tr = outFactory.FindFirst("TransmissionType = {0} and ForeignObjectUid = {1}", "PatientRxNotification", rvm.RelVisitMedicationUid);
                if (tr != null)
                {
                    return false;
                }

                // A second factory on the same context loads the visit's medications, to look for
                // a grouping uid to share.
                RelVisitMedicationFactory relVisitMedicationfactory2 = new RelVisitMedicationFactory(objectContext);

                // The same flag filter as GetPatientRxNotificationRelVisitMedictionList, but
                // without the per-row age, partner and consent checks, so any non-deleted sibling
                // with a grouping uid can lend it.
                var findResult = relVisitMedicationfactory2.Find("VisitUid = {0} and IsDelete = 0 and MedicationSIG.IsAdministered = 0 and MedicationSIG.IsSampleGiven = 0 and MedicationSIG.IsRevised = 0", rvm.VisitUid);
                // Newest first, so the most recently modified matching sibling supplies the
                // grouping uid.
                findResult.Sort("LastModifiedDate", Neo.Core.SortDirection.Descending);


                // Looks for a sibling already in a notification group, which then joins this
                // medication to the same group.
                foreach (RelVisitMedication otherRvm in findResult)
                {
                    // The medication itself is in the list and must not match itself.
                    if (rvm.RelVisitMedicationUid == otherRvm.RelVisitMedicationUid)
                    {
                        continue;
                    }

                    // Siblings without a grouping uid have none to share.
                    if (otherRvm.eRxRequest.PatientRxNotificationGroupingUid == Guid.Empty)
                    {
                        continue;
                    }

                    // Grouping requires the same pharmacy and the same prescribing provider; a
                    // difference in either keeps the medications in separate groups.
                    if (
                        rvm.MedicationSIG.PharmacyUid != otherRvm.MedicationSIG.PharmacyUid
                        ||
                        rvm.MedicationSIG.ProviderUid != otherRvm.MedicationSIG.ProviderUid
                        )
                    {
                        continue;
                    }

                    // Copies the newest matching sibling's grouping uid and stops. Example: A and
                    // B share a visit, pharmacy and provider. When A is queued, no sibling has a
                    // grouping uid, so A uses its own uid. When B is queued later, it copies A's
                    // uid, and both notifications carry the same PatientRxNotificationGroupingUid.
                    rvm.eRxRequest.PatientRxNotificationGroupingUid = otherRvm.eRxRequest.PatientRxNotificationGroupingUid;
                    break;
                }

                // With no match, a uid already set on rvm is kept; otherwise it falls back to
                // rvm's own RelVisitMedicationUid, so a queued medication never has an empty
                // grouping uid.
                if (rvm.eRxRequest.PatientRxNotificationGroupingUid == Guid.Empty)
                {
                    rvm.eRxRequest.PatientRxNotificationGroupingUid = rvm.RelVisitMedicationUid;
                }

                // Put it on the queue to be sent
                rvm.eRxRequest.PatientRxNotificationPrescriptionKind = patientRxNotificationPrescriptionKind;
                // Marks the eRxRequest as changed so the grouping uid and kind edits are included
                // in the save below.
                rvm.eRxRequest.SetChanged(true);

                TransmissionOutboundFactory transmissionOutboundfactory = new TransmissionOutboundFactory(objectContext);
                // A new outbound row, created in the same context as the medication changes.
                TransmissionOutbound transmissionOutbound = transmissionOutboundfactory.CreateObject();

                // The type string is the key the duplicate check above searches for, so both must
                // stay identical.
                transmissionOutbound.TransmissionType = "PatientRxNotification";
                // Links the row to the medication; the duplicate check matches on this value.
                transmissionOutbound.ForeignObjectUid = rvm.RelVisitMedicationUid;
                // The control XML carries only the medication uid. A Guid string holds only hex
                // digits and hyphens, so string.Format needs no XML escaping.
                transmissionOutbound.TransmissionControlXML = string.Format("<PatientRxNotification><RelVisitMedicationUid>{0}</RelVisitMedicationUid></PatientRxNotification>", rvm.RelVisitMedicationUid.ToString());
                // Local server time, not UTC.
                transmissionOutbound.LastModifiedDate = DateTime.Now;
                // Commits the eRxRequest edits and the new outbound row together through the
                // shared ObjectContext.
                objectContext.SaveChanges(true);
                return true;
            }

            // Status other than Transmitted: nothing is written and nothing is queued.
            return false;
        }

        /// <summary>
        /// Handles a new-prescription response. It opens an ObjectContext tagged with this method's
        /// name and finds the TransmissionData row. It treats that row's RequestId as the uid of
        /// the TransmissionOutbound that was sent, then queues the notification for that outbound's
        /// ForeignObjectUid with kind "NewRx". The using block disposes the context on every return
        /// path.
        /// </summary>
        public bool ProcessNewRxResponse(IDBContext dbContext, Guid transmissionDataUid)
        {
            using (ObjectContext objectContext = dbContext.GetObjectContext("PatientRxNotificationService.ProcessNewRxResponse"))
            {
                // The context is opened even for an empty uid, and is disposed when this early
                // return leaves the using block.
                if (transmissionDataUid == Guid.Empty)
                {
                    return false;
                }
                TransmissionDataFactory transmissionDatafactory = new TransmissionDataFactory(objectContext);
                // A uid with no TransmissionData row returns false without further lookups.
                TransmissionData transmissionData = transmissionDatafactory.FindObject(transmissionDataUid);
                if (transmissionData == null)
                {
                    return false;
                }

                TransmissionOutboundFactory transmissionOutboundfactory = new TransmissionOutboundFactory(objectContext);
                // Guid.Parse throws on a null or malformed RequestId. Nothing here catches it, so
                // the exception reaches the caller after the context is disposed.
                TransmissionOutbound transmissionOutbound = transmissionOutboundfactory.FindObject(Guid.Parse(transmissionData.RequestId));
                if (transmissionOutbound == null)
                {
                    return false;
                }

                // The outbound row's ForeignObjectUid is taken as the medication uid to queue.
                return ProcessRelVisitMedication(objectContext, transmissionOutbound.ForeignObjectUid, "NewRx");
            }
        }

        /// <summary>
        /// Same flow for a refill response, but the medication comes from the refill item that
        /// PrescribeService extracts from the TransmissionData. Only AcceptRefillRequest equal to 1
        /// proceeds; any other value returns false. The queued kind is "Refill".
        /// </summary>
        public bool ProcessRxRenewalResponse(IDBContext dbContext, Guid transmissionDataUid)
        {
            using (ObjectContext objectContext = dbContext.GetObjectContext("PatientRxNotificationService.ProcessRxRenewalResponse"))
            {
                if (transmissionDataUid == Guid.Empty)
                {
                    return false;
                }
                TransmissionDataFactory transmissionDatafactory = new TransmissionDataFactory(objectContext);
                TransmissionData transmissionData = transmissionDatafactory.FindObject(transmissionDataUid);
                if (transmissionData == null)
                {
                    return false;
                }

                // The refill item supplies both the acceptance value and the RelVisitMedicationUid
                // to queue.
                var rxRefillItem = _prescribeService.GetRxRefillItem(transmissionData);
                if (rxRefillItem == null)
                {
                    return false;
                }

                // Exactly 1 is required; 0 or any other code stops the notification.
                if (rxRefillItem.AcceptRefillRequest != 1)
                {
                    return false;
                }

                return ProcessRelVisitMedication(objectContext, rxRefillItem.RelVisitMedicationUid, "Refill");
            }
        }

        /// <summary>
        /// Change response: the change item from PrescribeService supplies the medication. Only an
        /// AcceptChangeRequest of 0 is rejected, and every other value proceeds, unlike the refill
        /// handler's test for exactly 1. The queued kind is "Change".
        /// </summary>
        public bool ProcessChangeRxResponse(IDBContext dbContext, Guid transmissionDataUid)
        {
            using (ObjectContext objectContext = dbContext.GetObjectContext("PatientRxNotificationService.ProcessChangeRxResponse"))
            {
                if (transmissionDataUid == Guid.Empty)
                {
                    return false;
                }
                TransmissionDataFactory transmissionDatafactory = new TransmissionDataFactory(objectContext);
                TransmissionData transmissionData = transmissionDatafactory.FindObject(transmissionDataUid);
                if (transmissionData == null)
                {
                    return false;
                }

                // A TransmissionData row from which no change item can be extracted returns false.
                var changeRxItem = _prescribeService.GetChangeRxItem(transmissionData);
                if (changeRxItem == null)
                {
                    return false;
                }

                // Zero stops the notification; any non-zero value continues to queuing.
                if (changeRxItem.AcceptChangeRequest == 0)
                {
                    return false;
                }

                return ProcessRelVisitMedication(objectContext, changeRxItem.RelVisitMedicationUid, "Change");
            }
        }

        /// <summary>
        /// Builds the outbound notification payload for one medication as a Results document with
        /// export version 6.1 and one eRxOutbound element. Related records are looked up first,
        /// then the tree is built in a single expression. Optional parts are written as cond ? null
        /// : element, and LINQ to XML ignores null content, so anything missing simply omits its
        /// element. Every attribute value passes through _prescribeService.Scrub.
        /// </summary>
        public XDocument GeneratePatientRxNotificationRequest(RelVisitMedication rvm)
        {
            XDocument xDoc = XDocument.Parse("<Results/>");
            // Pharmacy details come from the master pharmacy record. The Pharmacy element appears
            // only when the list pharmacy links to a master pharmacy, and clearinghouse attributes
            // are filled only when that master pharmacy links to one. An empty link uid is treated
            // like a missing link.
            ListPharmacy pharmacy = rvm.MedicationSIG.Pharmacy;
            MasterPharmacy masterPharmacy = pharmacy == null || pharmacy.MasterPharmacyUid == Guid.Empty ? null : new MasterPharmacyFactory(rvm.Context).FindObject(pharmacy.MasterPharmacyUid);
            ListPharmacyClearinghouse pch = masterPharmacy == null || masterPharmacy.PharmacyClearinghouseUid == Guid.Empty ? null : masterPharmacy.PharmacyClearinghouse;
            Provider provider = rvm.MedicationSIG.Provider;
            // Directory entries are resolved per provider and per the visit's service site, so the
            // same provider can produce different directory data at different sites.
            ProviderDirectory providerDirectory = provider == null ? null : ProviderDirectory.GetProviderDirectory(provider, rvm.Visit.ServiceSiteUid);
            // The SupervisingProvider element and its directory entry come from the visit, while
            // the SupervisingProvider attributes on MedicationSIG come from the SIG record; the
            // two are read independently.
            Provider supervisingProvider = rvm.Visit.SupervisingProvider;
            ProviderDirectory providerDirectory2 = supervisingProvider == null ? null : ProviderDirectory.GetProviderDirectory(supervisingProvider, rvm.Visit.ServiceSiteUid);
            // The AuthorizingPrescriberAgent element is built only when someone other than the
            // prescribing provider submitted the order: an empty SubmitByUid, or one equal to the
            // SIG's ProviderUid, leaves person null.
            Person person = (rvm.eRxRequest.SubmitByUid == Guid.Empty || rvm.eRxRequest.SubmitByUid == rvm.MedicationSIG.ProviderUid) ? null : new PersonFactory(rvm.Context).FindObject(rvm.eRxRequest.SubmitByUid);
            ListServiceSite listServiceSite = rvm.Visit.ServiceSite;
            // The transmission configuration and the integration partner are looked up by the same
            // system uid; ip feeds the consent attribute and tc feeds the
            // TransmissionConfiguration element.
            TransmissionConfiguration tc = new TransmissionConfigurationFactory(rvm.Context).FindObject(SystemGuid.ListIntegrationPartnerPatientRxNotificationUid);
            ListIntegrationPartner ip = new ListIntegrationPartnerFactory(rvm.Context).FindObject(SystemGuid.ListIntegrationPartnerPatientRxNotificationUid);

            // The ?? operator falls back only when CustomerNumber is null; an empty string is
            // kept. The fallback reads the RegistrationCustomerNumber product parameter and yields
            // null when that row is missing.
            string customerNumber = rvm.CustomerNumber ?? new ListProductParameterFactory(rvm.Context).FindFirst("ParameterName = 'RegistrationCustomerNumber'")?.StringValue;

            DynamicQualifier qualifier = new DynamicQualifier();
            // Patient-level eligibility: the patient's eligibility rows, filtered by PatientUid.
            qualifier.AppendCondition("PatientUid", rvm.Visit.PatientUid);
            FetchSpecification<PatienteRxEligibility> fetchSpec = new FetchSpecification<PatienteRxEligibility>(rvm.Context);
            fetchSpec.Qualifier = qualifier.Qualifer;
            // The row with the latest LastDownloadedDateTime is chosen and written under
            // Visit/Patient. The MedicationSIG element separately carries the eligibility the SIG
            // itself references, which can be a different row.
            fetchSpec.SortOrderings = new[]
            {
                new PropertyComparer("LastDownloadedDateTime", SortDirection.Descending)
            };
            PatienteRxEligibility patienteRxEligibility = new PatienteRxEligibilityFactory(rvm.Context).FindFirst(fetchSpec);
            var factory = new PracticeSettingsFactory(rvm.Context);
            // Practice settings come from the first row FindAllObjects returns.
            PracticeSettings practiceSettings = factory.FindAllObjects()[0];

            // Observation values are read only for a medication attached to a visit; they are
            // written sorted by ObservationItemUid.
            var observationValues = rvm.VisitUid == Guid.Empty ? null : _prescribeService.GetPrescribeServiceObservationValues(rvm.Context, rvm.Visit.PatientUid, rvm.VisitUid);
            // The PRN reason is read only when the medication has a SIG; its name and SNOMED
            // concept id go on MedicationSIG.
            ListMedicationPRNReason prnReason = rvm == null || rvm.MedicationSIGUid == Guid.Empty ? null : rvm.MedicationSIG.MedicationPRNReason;
            // The tree under eRxOutbound holds order ids and vendor attributes, then Pharmacy,
            // AuthorizingPrescriberAgent and RelVisitMedication. RelVisitMedication holds
            // MedicationSIG and Visit. MedicationSIG carries its eligibility, active diagnoses and
            // SIG details (both by DisplayOrder), the provider, the supervising provider and both
            // directory entries. Visit carries the Patient (with the latest eligibility) and the
            // ServiceSite. ObservationValues, PracticeSettings and TransmissionConfiguration
            // follow as siblings of RelVisitMedication. The consent attribute calls
            // IsPatientConsentObtained, so building a payload reads and may replace the instance's
            // consent cache.
            xDoc.Root.Add(
                new XAttribute("exportMajorVersion", "6"),
                new XAttribute("exportMinorVersion", "1"),
                new XElement("eRxOutbound",
                    new XAttribute("eRxOutboundUid", _prescribeService.Scrub(rvm.eRxRequest.TransmissionInfo.OrderUid)),
                    new XAttribute("eRxMessageTypeUid", _prescribeService.Scrub(SystemGuid.eRxWSMessageType_new_rx)),
                    new XAttribute("AuthorizingPrescriberAgentUid", _prescribeService.Scrub(rvm.eRxRequest.SubmitByUid)),
                    new XAttribute("MessageType", _prescribeService.Scrub("NEWRX")),
                    new XAttribute("PharmacyClearinghouseUid", _prescribeService.Scrub(pch?.PharmacyClearinghouseUid)),
                    new XAttribute("PharmacyClearinghouse", _prescribeService.Scrub(pch?.Name)),
                    new XAttribute("PharmacyClearinghouseExternalID", _prescribeService.Scrub(pch?.ExternalID)),
                    new XAttribute("RelatesToMessageID", _prescribeService.Scrub(rvm.eRxRequest.RelatesToMessageID)),
                    new XAttribute("DigitalSignatureDigestValue", _prescribeService.Scrub(rvm.DigitalSignatureDigestValue)),
                    new XAttribute("DigitalSignatureSignatureValue", _prescribeService.Scrub(rvm.DigitalSignatureSignatureValue)),
                    new XAttribute("DigitalSignatureX509Data", _prescribeService.Scrub(rvm.DigitalSignatureX509Data)),
                    new XAttribute("OrderDate", _prescribeService.Scrub(rvm.eRxRequest.TransmissionInfo.OrderDateTime)),
                    new XAttribute("OrderNumber", _prescribeService.Scrub(rvm.eRxRequest.TransmissionInfo.OrderID)),
                    new XAttribute("eRxVendorName", _prescribeService.Scrub(PrescribeService.eRxVendorName)),
                    new XAttribute("eRxApplicationName", _prescribeService.Scrub(PrescribeService.eRxApplicationName)),
                    new XAttribute("eRxAppVersion", _prescribeService.Scrub(PrescribeService.eRxAppVersion)),
                    masterPharmacy == null ? null : new XElement("Pharmacy",
                        new XAttribute("PharmacyUid", _prescribeService.Scrub(pharmacy.PharmacyUid)),
                        new XAttribute("MasterPharmacyUid", _prescribeService.Scrub(masterPharmacy.MasterPharmacyUid)),
                        new XAttribute("PharmacyClearinghouseUid", _prescribeService.Scrub(masterPharmacy.PharmacyClearinghouseUid)),
                        new XAttribute("Name", _prescribeService.Scrub(masterPharmacy.Name)),
                        new XAttribute("Address1", _prescribeService.Scrub(masterPharmacy.Address.Address1)),
                        new XAttribute("Address2", _prescribeService.Scrub(masterPharmacy.Address.Address2)),
                        new XAttribute("City", _prescribeService.Scrub(masterPharmacy.Address.City)),
                        new XAttribute("State", _prescribeService.Scrub(masterPharmacy.Address.State)),
                        new XAttribute("Zip", _prescribeService.Scrub(masterPharmacy.Address.Zip)),
                        new XAttribute("Country", _prescribeService.Scrub(RxMessageCodes.SurescriptsCountryCode(masterPharmacy.Address.Country))),
                        new XAttribute("Phone1", _prescribeService.Scrub(masterPharmacy.Phone1.PhoneNumber)),
                        new XAttribute("PhoneType1", _prescribeService.Scrub(masterPharmacy.Phone1.PhoneType)),
                        new XAttribute("SupportsSMS1", _prescribeService.Scrub(masterPharmacy.Phone1SMSFromXML)),
                        new XAttribute("Phone2", _prescribeService.Scrub(masterPharmacy.Phone2.PhoneNumber)),
                        new XAttribute("PhoneType2", _prescribeService.Scrub(masterPharmacy.Phone2.PhoneType)),
                        new XAttribute("SupportsSMS2", _prescribeService.Scrub(masterPharmacy.Phone2SMSFromXML)),
                        new XAttribute("Phone3", _prescribeService.Scrub(masterPharmacy.Phone3.PhoneNumber)),
                        new XAttribute("PhoneType3", _prescribeService.Scrub(masterPharmacy.Phone3.PhoneType)),
                        new XAttribute("SupportsSMS3", _prescribeService.Scrub(masterPharmacy.Phone3SMSFromXML)),
                        new XAttribute("Phone4", _prescribeService.Scrub(masterPharmacy.Phone4NumberFromXML)),
                        new XAttribute("PhoneType4", _prescribeService.Scrub(masterPharmacy.Phone4TypeFromXML)),
                        new XAttribute("SupportsSMS4", _prescribeService.Scrub(masterPharmacy.Phone4SMSFromXML)),
                        new XAttribute("Phone5", _prescribeService.Scrub(masterPharmacy.Phone5NumberFromXML)),
                        new XAttribute("PhoneType5", _prescribeService.Scrub(masterPharmacy.Phone5TypeFromXML)),
                        new XAttribute("SupportsSMS5", _prescribeService.Scrub(masterPharmacy.Phone5SMSFromXML)),
                        new XAttribute("Phone6", _prescribeService.Scrub(masterPharmacy.Phone6NumberFromXML)),
                        new XAttribute("PhoneType6", _prescribeService.Scrub(masterPharmacy.Phone6TypeFromXML)),
                        new XAttribute("SupportsSMS6", _prescribeService.Scrub(masterPharmacy.Phone6SMSFromXML)),
                        new XAttribute("Phone7", _prescribeService.Scrub(masterPharmacy.Phone7NumberFromXML)),
                        new XAttribute("PhoneType7", _prescribeService.Scrub(masterPharmacy.Phone7TypeFromXML)),
                        new XAttribute("SupportsSMS7", _prescribeService.Scrub(masterPharmacy.Phone7SMSFromXML)),
                        new XAttribute("Phone8", _prescribeService.Scrub(masterPharmacy.Phone8NumberFromXML)),
                        new XAttribute("PhoneType8", _prescribeService.Scrub(masterPharmacy.Phone8TypeFromXML)),
                        new XAttribute("SupportsSMS8", _prescribeService.Scrub(masterPharmacy.Phone8SMSFromXML)),
                        new XAttribute("PharmacyID", _prescribeService.Scrub(masterPharmacy.PharmacyID)),
                        new XAttribute("Email", _prescribeService.Scrub(masterPharmacy.Email)),
                        new XAttribute("CrossStreet", _prescribeService.Scrub(masterPharmacy.CrossStreet)),
                        new XAttribute("ServiceLevelCode", _prescribeService.Scrub(masterPharmacy.ServiceLevelCode)),
                        new XAttribute("NPI", _prescribeService.Scrub(masterPharmacy.NPI)),
                        new XAttribute("SpecialtyID", _prescribeService.Scrub(masterPharmacy.SpecialtyID)),
                        new XAttribute("FileID", _prescribeService.Scrub(masterPharmacy.FileID)),
                        new XAttribute("StateLicenseNumber", _prescribeService.Scrub(masterPharmacy.StateLicenseNumber)),
                        new XAttribute("MedicareNumber", _prescribeService.Scrub(masterPharmacy.MedicareNumber)),
                        new XAttribute("MedicaidNumber", _prescribeService.Scrub(masterPharmacy.MedicaidNumber)),
                        new XAttribute("PPONumber", _prescribeService.Scrub(masterPharmacy.PPONumber)),
                        new XAttribute("PayerID", _prescribeService.Scrub(masterPharmacy.PayerID)),
                        new XAttribute("BINLocationNumber", _prescribeService.Scrub(masterPharmacy.BINLocationNumber)),
                        new XAttribute("DEANumber", _prescribeService.Scrub(masterPharmacy.DEANumber)),
                        new XAttribute("HIN", _prescribeService.Scrub(masterPharmacy.HIN)),
                        new XAttribute("SecondaryCoverage", _prescribeService.Scrub(masterPharmacy.SecondaryCoverage)),
                        new XAttribute("NAICCode", _prescribeService.Scrub(masterPharmacy.NAICCode)),
                        new XAttribute("PromotionNumber", _prescribeService.Scrub(masterPharmacy.PromotionNumber)),
                        new XAttribute("SocialSecurity", _prescribeService.Scrub(masterPharmacy.SocialSecurity)),
                        new XAttribute("PriorAuthorization", _prescribeService.Scrub(masterPharmacy.PriorAuthorization)),
                        new XAttribute("MutuallyDefined", _prescribeService.Scrub(masterPharmacy.MutuallyDefined)),
                        new XAttribute("eRxVersion", _prescribeService.Scrub(masterPharmacy.VersionFromXML))
                    ),
                    person == null ? null : new XElement("AuthorizingPrescriberAgent",
                        new XAttribute("PersonUid", _prescribeService.Scrub(person.PersonUid)),
                        new XAttribute("FullName", _prescribeService.Scrub(person.FullName)),
                        new XAttribute("FirstName", _prescribeService.Scrub(person.FirstName)),
                        new XAttribute("LastName", _prescribeService.Scrub(person.LastName)),
                        new XAttribute("MiddleName", _prescribeService.Scrub(person.MiddleName)),
                        new XAttribute("Prefix", _prescribeService.Scrub(person.Prefix)),
                        new XAttribute("Suffix", _prescribeService.Scrub(person.Suffix)),
                        new XAttribute("Address1", _prescribeService.Scrub(person.Address1.Address1)),
                        new XAttribute("Address2", _prescribeService.Scrub(person.Address1.Address2)),
                        new XAttribute("City", _prescribeService.Scrub(person.Address1.City)),
                        new XAttribute("State", _prescribeService.Scrub(person.Address1.State)),
                        new XAttribute("Zip", _prescribeService.Scrub(person.Address1.Zip)),
                        new XAttribute("Country", _prescribeService.Scrub(RxMessageCodes.SurescriptsCountryCode(person.Address1.Country))),
                        new XAttribute("Phone1", _prescribeService.Scrub(person.Phone1.PhoneNumber)),
                        new XAttribute("PhoneType1", _prescribeService.Scrub(person.Phone1.PhoneType)),
                        new XAttribute("Phone2", _prescribeService.Scrub(person.Phone2.PhoneNumber)),
                        new XAttribute("PhoneType2", _prescribeService.Scrub(person.Phone2.PhoneType)),
                        new XAttribute("Phone3", _prescribeService.Scrub(person.Phone3.PhoneNumber)),
                        new XAttribute("PhoneType3", _prescribeService.Scrub(person.Phone3.PhoneType)),
                        new XAttribute("Phone4", _prescribeService.Scrub(person.Phone4.PhoneNumber)),
                        new XAttribute("PhoneType4", _prescribeService.Scrub(person.Phone4.PhoneType))
                    ),
                    rvm == null ? null : new XElement("RelVisitMedication",
                        new XAttribute("RelVisitMedicationUid", _prescribeService.Scrub(rvm.RelVisitMedicationUid)),
                        new XAttribute("CustomerNumber", _prescribeService.Scrub(customerNumber)),
                        new XAttribute("SigningInstance", _prescribeService.Scrub(rvm.SigningInstance)),
                        new XAttribute("SignerUserName", _prescribeService.Scrub(rvm.SignerUserName)),
                        new XAttribute("ScriptSaveText", _prescribeService.Scrub(rvm.ScriptSaveText)),
                        new XAttribute("IsSpecialtySureScripts", _prescribeService.Scrub(rvm.FormularyXML.IsSpecialtySureScripts)),
                        new XAttribute("ORxBin", _prescribeService.Scrub(rvm.FormularyXML.ORxBin)),
                        new XAttribute("ORxGroup", _prescribeService.Scrub(rvm.FormularyXML.ORxGroup)),
                        new XAttribute("ORxPCN", _prescribeService.Scrub(rvm.FormularyXML.ORxPCN)),
                        new XAttribute("PatientRxNotificationPhoneNumber", _prescribeService.Scrub(rvm.eRxRequest.PatientRxNotificationPhoneNumber)),
                        new XAttribute("PatientRxNotificationPrescriptionKind", _prescribeService.Scrub(rvm.eRxRequest.PatientRxNotificationPrescriptionKind)),
                        new XAttribute("PatientRxNotificationGroupingUid", _prescribeService.Scrub(rvm.eRxRequest.PatientRxNotificationGroupingUid)),
                        new XAttribute("PatientRxNotificationConsentObtained", _prescribeService.Scrub(IsPatientConsentObtained(ip, rvm.Visit.PatientUid))),
                        rvm.MedicationSIGUid == Guid.Empty ? null : new XElement("MedicationSIG",
                            new XAttribute("MedicationSIGUid", _prescribeService.Scrub(rvm.MedicationSIGUid)),
                            new XAttribute("PatienteRxEligibilityUid", _prescribeService.Scrub(rvm.MedicationSIG.PatienteRxEligibilityUid)),
                            new XAttribute("SupervisingProviderUid", _prescribeService.Scrub(rvm.MedicationSIG.SupervisingProviderUid)),
                            new XAttribute("SupervisingProviderDirectoryUid", _prescribeService.Scrub(rvm.MedicationSIG.SupervisingProviderDirectoryUid)),
                            new XAttribute("AuthorCode", _prescribeService.Scrub(rvm.MedicationSIG.AuthorCode)),
                            new XAttribute("Name", _prescribeService.Scrub(rvm.MedicationSIG.Name)),
                            new XAttribute("FDB_GCN_SEQNO", _prescribeService.Scrub(rvm.MedicationSIG.FDB_GCN_SEQNONull)),
                            new XAttribute("Route", _prescribeService.Scrub(rvm.MedicationSIG.Route)),
                            new XAttribute("SIGQuantityUnitOfMeasure", _prescribeService.Scrub(rvm.MedicationSIG.SIGQuantityUnitOfMeasure?.Code)),
                            new XAttribute("DispenseAsWritten", _prescribeService.Scrub(rvm.MedicationSIG.DispenseAsWritten)),
                            new XAttribute("RefillQuantity", _prescribeService.Scrub(rvm.MedicationSIG.RefillQuantityNull)),
                            new XAttribute("FDB_MEDID", _prescribeService.Scrub(rvm.MedicationSIG.FDB_MEDID)),
                            new XAttribute("NDC", _prescribeService.Scrub(rvm.MedicationSIG.NDC)),
                            new XAttribute("RXNORMCode", _prescribeService.Scrub(rvm.MedicationSIG.RXNORMCode)),
                            new XAttribute("RXNORMQualifier", _prescribeService.Scrub(rvm.MedicationSIG.RXNORMQualifier)),
                            new XAttribute("SupervisingProviderDEA", _prescribeService.Scrub(rvm.MedicationSIG.SupervisingProviderDEA)),
                            new XAttribute("SupervisingProviderNPI", _prescribeService.Scrub(rvm.MedicationSIG.SupervisingProviderNPI)),
                            new XAttribute("Strength", _prescribeService.Scrub(rvm.MedicationSIG.Strength)),
                            new XAttribute("StrengthUnits", _prescribeService.Scrub(rvm.MedicationSIG.StrengthUnits)),
                            new XAttribute("ControlledScheduleTag", _prescribeService.Scrub(rvm.MedicationSIG.ControlledScheduleTag)),
                            new XAttribute("PotencyUnitCode", _prescribeService.Scrub(rvm.MedicationSIG.PotencyUnitCode)),
                            new XAttribute("IsSupply", _prescribeService.Scrub(rvm.MedicationSIG.IsSupply)),
                            new XAttribute("CreatedDate", _prescribeService.Scrub(rvm.MedicationSIG.CreatedDateTime)),
                            new XAttribute("WrittenDate", _prescribeService.Scrub(rvm.MedicationSIG.WrittenDate)),
                            new XAttribute("EarliestFillDate", _prescribeService.Scrub(rvm.MedicationSIG.EarliestFillDate)),
                            new XAttribute("BrandMedicallyNecessary", _prescribeService.Scrub(rvm.MedicationSIG.BrandMedicallyNecessary)),
                            new XAttribute("RouteSnomedConceptID", _prescribeService.Scrub(rvm.MedicationSIG.GetRoute()?.SnomedConceptID)),
                            new XAttribute("PRNReason", _prescribeService.Scrub(prnReason?.Name)),
                            new XAttribute("PRNSnomedConceptID", _prescribeService.Scrub(prnReason?.SnomedConceptID)),
                            rvm.MedicationSIG.PatienteRxEligibilityUid == Guid.Empty ? null : new XElement("PatienteRxEligibility",
                                new XAttribute("PatienteRxEligibilityUid", _prescribeService.Scrub(rvm.MedicationSIG.PatienteRxEligibilityUid)),
                                new XAttribute("PatientUid", _prescribeService.Scrub(rvm.MedicationSIG.PatienteRxEligibility.PatientUid)),
                                new XAttribute("RelationshipCode", _prescribeService.Scrub(rvm.MedicationSIG.PatienteRxEligibility.RelationshiptoCardHolder)),
                                new XAttribute("Name", _prescribeService.Scrub(rvm.MedicationSIG.PatienteRxEligibility.Name)),
                                new XAttribute("PayorID", _prescribeService.Scrub(rvm.MedicationSIG.PatienteRxEligibility.PayorID)),
                                new XAttribute("HealthPlanName", _prescribeService.Scrub(rvm.MedicationSIG.PatienteRxEligibility.HealthPlanName)),
                                new XAttribute("HealthPlanID", _prescribeService.Scrub(rvm.MedicationSIG.PatienteRxEligibility.HealthPlanID)),
                                new XAttribute("GroupName", _prescribeService.Scrub(rvm.MedicationSIG.PatienteRxEligibility.GroupName)),
                                new XAttribute("GroupID", _prescribeService.Scrub(rvm.MedicationSIG.PatienteRxEligibility.GroupID)),
                                new XAttribute("CardholderID", _prescribeService.Scrub(rvm.MedicationSIG.PatienteRxEligibility.CardholderID)),
                                new XAttribute("CardholderName", _prescribeService.Scrub(rvm.MedicationSIG.PatienteRxEligibility.CardholderName)),
                                new XAttribute("SubscriberID", _prescribeService.Scrub(rvm.MedicationSIG.PatienteRxEligibility.SubscriberID)),
                                new XAttribute("EffectiveDate", _prescribeService.Scrub(rvm.MedicationSIG.PatienteRxEligibility.EffectiveDate)),
                                new XAttribute("ExpirationDate", _prescribeService.Scrub(rvm.MedicationSIG.PatienteRxEligibility.ExpirationDate)),
                                new XAttribute("EligibilityDate", _prescribeService.Scrub(rvm.MedicationSIG.PatienteRxEligibility.EligibilityDate)),
                                new XAttribute("MailOrderEligible", _prescribeService.Scrub(rvm.MedicationSIG.PatienteRxEligibility.MailOrderEligible)),
                                new XAttribute("PharmacyEligible", _prescribeService.Scrub(rvm.MedicationSIG.PatienteRxEligibility.PharmacyEligible)),
                                new XAttribute("LastName", _prescribeService.Scrub(rvm.MedicationSIG.PatienteRxEligibility.LastName)),
                                new XAttribute("FirstName", _prescribeService.Scrub(rvm.MedicationSIG.PatienteRxEligibility.FirstName)),
                                new XAttribute("MiddleName", _prescribeService.Scrub(rvm.MedicationSIG.PatienteRxEligibility.MiddleName)),
                                new XAttribute("Prefix", _prescribeService.Scrub(rvm.MedicationSIG.PatienteRxEligibility.Prefix)),
                                new XAttribute("Suffix", _prescribeService.Scrub(rvm.MedicationSIG.PatienteRxEligibility.Suffix)),
                                new XAttribute("Address1", _prescribeService.Scrub(rvm.MedicationSIG.PatienteRxEligibility.Address1)),
                                new XAttribute("Address2", _prescribeService.Scrub(rvm.MedicationSIG.PatienteRxEligibility.Address2)),
                                new XAttribute("City", _prescribeService.Scrub(rvm.MedicationSIG.PatienteRxEligibility.City)),
                                new XAttribute("State", _prescribeService.Scrub(rvm.MedicationSIG.PatienteRxEligibility.State)),
                                new XAttribute("Zip", _prescribeService.Scrub(rvm.MedicationSIG.PatienteRxEligibility.Zip)),
                                new XAttribute("Bin", _prescribeService.Scrub(rvm.MedicationSIG.PatienteRxEligibility.Bin)),
                                new XAttribute("Pcn", _prescribeService.Scrub(rvm.MedicationSIG.PatienteRxEligibility.Pcn)),
                                new XAttribute("InsuranceTypeCode", _prescribeService.Scrub(rvm.MedicationSIG.PatienteRxEligibility.InsuranceTypeCode)),
                                new XAttribute("InterchangeControlNumber", _prescribeService.Scrub(rvm.MedicationSIG.PatienteRxEligibility.InterchangeControlNumber))
                            ),
                            from rmd in rvm.MedicationSIG.RelMedicationDiagnosisMedicationSIG
                                .Where(x => !x.Inactive)
                                .OrderBy(x => x.DisplayOrder)
                            select new XElement("RelMedicationDiagnosis",
                                new XAttribute("RelMedicationDiagnosisUid", _prescribeService.Scrub(rmd.RelMedicationDiagnosisUid)),
                                new XAttribute("DiagnosisCode9", _prescribeService.Scrub(rmd.Code9)),
                                new XAttribute("Inactive", _prescribeService.Scrub(rmd.Inactive)),
                                new XAttribute("IsDelete", _prescribeService.Scrub(rmd.IsDelete)),
                                new XAttribute("DiagnosisCode", _prescribeService.Scrub(rmd.Code)),
                                new XAttribute("DiagnosisCodeType", _prescribeService.Scrub(rmd.CodeType)),
                                new XAttribute("Description", _prescribeService.Scrub(rmd.CodeDescription))
                            ),
                            from det in rvm.MedicationSIG.SIGDetailMedicationSIG
                                .OrderBy(x => x.DisplayOrder)
                            select new XElement("SIGDetail",
                                new XAttribute("SIGDetailUid", _prescribeService.Scrub(det.SIGDetailUid)),
                                new XAttribute("Direction", _prescribeService.Scrub(det.DirectionEPrescribe)),
                                new XAttribute("DosageQuantity", _prescribeService.Scrub(det.DosageQuantityTrim)),
                                new XAttribute("DosageUnit", _prescribeService.Scrub(det.DosageUnit)),
                                new XAttribute("Quantity", _prescribeService.Scrub(det.QuantityTrim)),
                                new XAttribute("Frequency", _prescribeService.Scrub(det.Frequency)),
                                new XAttribute("ItemStartDate", _prescribeService.Scrub(det.ItemStartDate)),
                                new XAttribute("IsUserDefinedDrug", _prescribeService.Scrub(det.IsUserDefinedDrug)),
                                new XAttribute("Comment", _prescribeService.Scrub(det.CommentEPrescribe)),
                                new XAttribute("Duration", _prescribeService.Scrub(det.DurationNull)),
                                new XAttribute("DosageSuppress", _prescribeService.Scrub(_prescribeService.HasFreeFormTextInSig(det))),
                                new XAttribute("FrequencySuppress", _prescribeService.Scrub(_prescribeService.HasFreeFormTextInSig(det))),
                                new XAttribute("DosageUnitCode", _prescribeService.Scrub(det.GetDosageUnit()?.NCItCode)),
                                new XAttribute("Action", _prescribeService.Scrub(det.Action)),
                                new XAttribute("ActionSnomedConceptID", _prescribeService.Scrub(det.GetAction()?.SnomedConceptID)),
                                new XAttribute("FrequencySnomedTerm", _prescribeService.Scrub(det.GetFrequency()?.Description?.term)),
                                new XAttribute("FrequencySnomedConceptID", _prescribeService.Scrub(det.GetFrequency()?.SnomedConceptID)),
                                new XAttribute("FrequencyNumericValue", _prescribeService.Scrub(det.GetFrequency()?.NumericValueNull)),
                                new XAttribute("FrequencyDosesPerDay", _prescribeService.Scrub(det.GetFrequency()?.DosesPerDayNull == null ? null : SIGDetail.SurescriptsNumericTrim(det.GetFrequency().DosesPerDay.ToString()))),
                                new XAttribute("FrequencyRangeMinValue", _prescribeService.Scrub(det.GetFrequency()?.RangeMinValueNull)),
                                new XAttribute("FrequencyRangeMaxValue", _prescribeService.Scrub(det.GetFrequency()?.RangeMaxValueNull)),
                                new XAttribute("FrequencyInstructionsType", _prescribeService.Scrub(det.GetFrequency()?.InstructionsType))
                                ),
                            provider == null ? null : new XElement("Provider",
                                new XAttribute("PersonUid", _prescribeService.Scrub(provider.PersonUid)),
                                new XAttribute("FullName", _prescribeService.Scrub(provider.Person.FullName)),
                                new XAttribute("FirstName", _prescribeService.Scrub(provider.Person.FirstName)),
                                new XAttribute("LastName", _prescribeService.Scrub(provider.Person.LastName)),
                                new XAttribute("MiddleName", _prescribeService.Scrub(provider.Person.MiddleName)),
                                new XAttribute("Prefix", _prescribeService.Scrub(provider.Person.Prefix)),
                                new XAttribute("Suffix", _prescribeService.Scrub(provider.Person.Suffix)),
                                new XAttribute("Address1", _prescribeService.Scrub(provider.Person.Address1.Address1)),
                                new XAttribute("Address2", _prescribeService.Scrub(provider.Person.Address1.Address2)),
                                new XAttribute("City", _prescribeService.Scrub(provider.Person.Address1.City)),
                                new XAttribute("State", _prescribeService.Scrub(provider.Person.Address1.State)),
                                new XAttribute("Zip", _prescribeService.Scrub(provider.Person.Address1.Zip)),
                                new XAttribute("Country", _prescribeService.Scrub(RxMessageCodes.SurescriptsCountryCode(provider.Person.Address1.Country))),
                                new XAttribute("Phone1", _prescribeService.Scrub(provider.Person.Phone1.PhoneNumber)),
                                new XAttribute("PhoneType1", _prescribeService.Scrub(provider.Person.Phone1.PhoneType)),
                                new XAttribute("Phone2", _prescribeService.Scrub(provider.Person.Phone2.PhoneNumber)),
                                new XAttribute("PhoneType2", _prescribeService.Scrub(provider.Person.Phone2.PhoneType)),
                                new XAttribute("Phone3", _prescribeService.Scrub(provider.Person.Phone3.PhoneNumber)),
                                new XAttribute("PhoneType3", _prescribeService.Scrub(provider.Person.Phone3.PhoneType)),
                                new XAttribute("Phone4", _prescribeService.Scrub(provider.Person.Phone4.PhoneNumber)),
                                new XAttribute("PhoneType4", _prescribeService.Scrub(provider.Person.Phone4.PhoneType)),
                                new XAttribute("NPI", _prescribeService.Scrub(provider.NPI)),
                                new XAttribute("DEA", _prescribeService.Scrub(provider.DEA)),
                                new XAttribute("UPIN", _prescribeService.Scrub(provider.UPIN)),
                                new XAttribute("CTP", _prescribeService.Scrub(provider.CTP)),
                                new XAttribute("ParticipantID", _prescribeService.Scrub(provider.ParticipantID))
                            ),
                            providerDirectory == null ? null : new XElement("ProviderDirectory",
                                new XAttribute("ProviderDirectoryUid", _prescribeService.Scrub(providerDirectory.ProviderDirectoryUid)),
                                new XAttribute("ServiceLevel", _prescribeService.Scrub(providerDirectory.ServiceLevel)),
                                new XAttribute("DefaultLocationServiceLevel", _prescribeService.Scrub(providerDirectory.DefaultLocationServiceLevelNull)),
                                new XAttribute("ActiveStartTime", _prescribeService.Scrub(providerDirectory.ActiveStartTime)),
                                new XAttribute("ActiveEndTime", _prescribeService.Scrub(providerDirectory.ActiveEndTime)),
                                new XAttribute("SpecialtyID", _prescribeService.Scrub(providerDirectory.SpecialtyID)),
                                new XAttribute("InStoreNCPDPID", _prescribeService.Scrub(providerDirectory.InStoreNCPDPID)),
                                new XAttribute("SPI", _prescribeService.Scrub(providerDirectory.SPI)),
                                new XAttribute("FileID", _prescribeService.Scrub(providerDirectory.FileID)),
                                new XAttribute("StateLicenseNumber", _prescribeService.Scrub(providerDirectory.StateLicenseNumber)),
                                new XAttribute("MedicareNumber", _prescribeService.Scrub(providerDirectory.MedicareNumber)),
                                new XAttribute("MedicaidNumber", _prescribeService.Scrub(providerDirectory.MedicaidNumber)),
                                new XAttribute("DentistLicenseNumber", _prescribeService.Scrub(providerDirectory.DentistLicenseNumber)),
                                new XAttribute("UPIN", _prescribeService.Scrub(providerDirectory.UPIN)),
                                new XAttribute("PPONumber", _prescribeService.Scrub(providerDirectory.PPONumber)),
                                new XAttribute("DEANumber", _prescribeService.Scrub(providerDirectory.DEANumber)),
                                new XAttribute("SocialSecurity", _prescribeService.Scrub(providerDirectory.SocialSecurity)),
                                new XAttribute("NPI", _prescribeService.Scrub(providerDirectory.NPI)),
                                new XAttribute("PriorAuthorization", _prescribeService.Scrub(providerDirectory.PriorAuthorization)),
                                new XAttribute("MutuallyDefined", _prescribeService.Scrub(providerDirectory.MutuallyDefined)),
                                new XAttribute("ClinicName", _prescribeService.Scrub(providerDirectory.ClinicName)),
                                new XAttribute("LastName", _prescribeService.Scrub(providerDirectory.LastName)),
                                new XAttribute("FirstName", _prescribeService.Scrub(providerDirectory.FirstName)),
                                new XAttribute("MiddleName", _prescribeService.Scrub(providerDirectory.MiddleName)),
                                new XAttribute("Suffix", _prescribeService.Scrub(providerDirectory.Suffix)),
                                new XAttribute("Prefix", _prescribeService.Scrub(providerDirectory.Prefix)),
                                new XAttribute("SpecialtyQualifier", _prescribeService.Scrub(providerDirectory.SpecialtyQualifier)),
                                new XAttribute("SpecialtyCode", _prescribeService.Scrub(providerDirectory.SpecialtyCode)),
                                new XAttribute("Address1", _prescribeService.Scrub(providerDirectory.Address.Address1)),
                                new XAttribute("Address2", _prescribeService.Scrub(providerDirectory.Address.Address2)),
                                new XAttribute("City", _prescribeService.Scrub(providerDirectory.Address.City)),
                                new XAttribute("State", _prescribeService.Scrub(providerDirectory.Address.State)),
                                new XAttribute("Zip", _prescribeService.Scrub(providerDirectory.Address.Zip)),
                                new XAttribute("Country", _prescribeService.Scrub(RxMessageCodes.SurescriptsCountryCode(providerDirectory.Address.Country))),
                                new XAttribute("Email", _prescribeService.Scrub(providerDirectory.Email)),
                                new XAttribute("Phone1", _prescribeService.Scrub(providerDirectory.Phone1.PhoneNumber)),
                                new XAttribute("PhoneType1", _prescribeService.Scrub(providerDirectory.Phone1.PhoneType)),
                                new XAttribute("Phone2", _prescribeService.Scrub(providerDirectory.Phone2.PhoneNumber)),
                                new XAttribute("PhoneType2", _prescribeService.Scrub(providerDirectory.Phone2.PhoneType)),
                                new XAttribute("Phone3", _prescribeService.Scrub(providerDirectory.Phone3.PhoneNumber)),
                                new XAttribute("PhoneType3", _prescribeService.Scrub(providerDirectory.Phone3.PhoneType)),
                                new XAttribute("Phone4", _prescribeService.Scrub(providerDirectory.Phone4.PhoneNumber)),
                                new XAttribute("PhoneType4", _prescribeService.Scrub(providerDirectory.Phone4.PhoneType)),
                                new XAttribute("Phone5", _prescribeService.Scrub(providerDirectory.Phone5.PhoneNumber)),
                                new XAttribute("PhoneType5", _prescribeService.Scrub(providerDirectory.Phone5.PhoneType)),
                                new XAttribute("Phone6", _prescribeService.Scrub(providerDirectory.Phone6.PhoneNumber)),
                                new XAttribute("PhoneType6", _prescribeService.Scrub(providerDirectory.Phone6.PhoneType)),
                                new XAttribute("Phone7", _prescribeService.Scrub(providerDirectory.Phone7.PhoneNumber)),
                                new XAttribute("PhoneType7", _prescribeService.Scrub(providerDirectory.Phone7.PhoneType)),
                                new XAttribute("Phone8", _prescribeService.Scrub(providerDirectory.Phone8.PhoneNumber)),
                                new XAttribute("PhoneType8", _prescribeService.Scrub(providerDirectory.Phone8.PhoneType)),
                                new XAttribute("DEAAuthorizingName", _prescribeService.Scrub(providerDirectory.DEAAuthorizingName)),
                                new XAttribute("DirectAddress", _prescribeService.Scrub(providerDirectory.DirectAddress)),
                                new XAttribute("OrganizationID", _prescribeService.Scrub(providerDirectory.OrganizationID)),
                                new XAttribute("Data2000WaiverID", _prescribeService.Scrub(providerDirectory.Data2000WaiverID)),
                                new XAttribute("HIN", _prescribeService.Scrub(providerDirectory.HIN)),
                                new XAttribute("REMSHealthcareProviderEnrollmentID", _prescribeService.Scrub(providerDirectory.REMSHealthcareProviderEnrollmentID)),
                                new XAttribute("StateControlSubstanceNumber", _prescribeService.Scrub(providerDirectory.StateControlSubstanceNumber)),
                                new XAttribute("CertificateToPrescribe", _prescribeService.Scrub(providerDirectory.CertificateToPrescribe))
                            ),
                            supervisingProvider == null ? null : new XElement("SupervisingProvider",
                                new XAttribute("PersonUid", _prescribeService.Scrub(supervisingProvider.PersonUid)),
                                new XAttribute("FullName", _prescribeService.Scrub(supervisingProvider.Person.FullName)),
                                new XAttribute("FirstName", _prescribeService.Scrub(supervisingProvider.Person.FirstName)),
                                new XAttribute("LastName", _prescribeService.Scrub(supervisingProvider.Person.LastName)),
                                new XAttribute("MiddleName", _prescribeService.Scrub(supervisingProvider.Person.MiddleName)),
                                new XAttribute("Prefix", _prescribeService.Scrub(supervisingProvider.Person.Prefix)),
                                new XAttribute("Suffix", _prescribeService.Scrub(supervisingProvider.Person.Suffix)),
                                new XAttribute("Address1", _prescribeService.Scrub(supervisingProvider.Person.Address1.Address1)),
                                new XAttribute("Address2", _prescribeService.Scrub(supervisingProvider.Person.Address1.Address2)),
                                new XAttribute("City", _prescribeService.Scrub(supervisingProvider.Person.Address1.City)),
                                new XAttribute("State", _prescribeService.Scrub(supervisingProvider.Person.Address1.State)),
                                new XAttribute("Zip", _prescribeService.Scrub(supervisingProvider.Person.Address1.Zip)),
                                new XAttribute("Country", _prescribeService.Scrub(RxMessageCodes.SurescriptsCountryCode(supervisingProvider.Person.Address1.Country))),
                                new XAttribute("Phone1", _prescribeService.Scrub(supervisingProvider.Person.Phone1.PhoneNumber)),
                                new XAttribute("PhoneType1", _prescribeService.Scrub(supervisingProvider.Person.Phone1.PhoneType)),
                                new XAttribute("Phone2", _prescribeService.Scrub(supervisingProvider.Person.Phone2.PhoneNumber)),
                                new XAttribute("PhoneType2", _prescribeService.Scrub(supervisingProvider.Person.Phone2.PhoneType)),
                                new XAttribute("Phone3", _prescribeService.Scrub(supervisingProvider.Person.Phone3.PhoneNumber)),
                                new XAttribute("PhoneType3", _prescribeService.Scrub(supervisingProvider.Person.Phone3.PhoneType)),
                                new XAttribute("Phone4", _prescribeService.Scrub(supervisingProvider.Person.Phone4.PhoneNumber)),
                                new XAttribute("PhoneType4", _prescribeService.Scrub(supervisingProvider.Person.Phone4.PhoneType)),
                                new XAttribute("NPI", _prescribeService.Scrub(supervisingProvider.NPI)),
                                new XAttribute("DEA", _prescribeService.Scrub(supervisingProvider.DEA)),
                                new XAttribute("UPIN", _prescribeService.Scrub(supervisingProvider.UPIN)),
                                new XAttribute("CTP", _prescribeService.Scrub(supervisingProvider.CTP)),
                                new XAttribute("ParticipantID", _prescribeService.Scrub(supervisingProvider.ParticipantID))
                            ),
                            providerDirectory2 == null ? null : new XElement("SupervisingProviderDirectory",
                                new XAttribute("ProviderDirectoryUid", _prescribeService.Scrub(providerDirectory2.ProviderDirectoryUid)),
                                new XAttribute("ServiceLevel", _prescribeService.Scrub(providerDirectory2.ServiceLevel)),
                                new XAttribute("DefaultLocationServiceLevel", _prescribeService.Scrub(providerDirectory2.DefaultLocationServiceLevel)),
                                new XAttribute("ActiveStartTime", _prescribeService.Scrub(providerDirectory2.ActiveStartTime)),
                                new XAttribute("ActiveEndTime", _prescribeService.Scrub(providerDirectory2.ActiveEndTime)),
                                new XAttribute("SpecialtyID", _prescribeService.Scrub(providerDirectory2.SpecialtyID)),
                                new XAttribute("InStoreNCPDPID", _prescribeService.Scrub(providerDirectory2.InStoreNCPDPID)),
                                new XAttribute("SPI", _prescribeService.Scrub(providerDirectory2.SPI)),
                                new XAttribute("FileID", _prescribeService.Scrub(providerDirectory2.FileID)),
                                new XAttribute("StateLicenseNumber", _prescribeService.Scrub(providerDirectory2.StateLicenseNumber)),
                                new XAttribute("MedicareNumber", _prescribeService.Scrub(providerDirectory2.MedicareNumber)),
                                new XAttribute("MedicaidNumber", _prescribeService.Scrub(providerDirectory2.MedicaidNumber)),
                                new XAttribute("DentistLicenseNumber", _prescribeService.Scrub(providerDirectory2.DentistLicenseNumber)),
                                new XAttribute("UPIN", _prescribeService.Scrub(providerDirectory2.UPIN)),
                                new XAttribute("PPONumber", _prescribeService.Scrub(providerDirectory2.PPONumber)),
                                new XAttribute("DEANumber", _prescribeService.Scrub(providerDirectory2.DEANumber)),
                                new XAttribute("SocialSecurity", _prescribeService.Scrub(providerDirectory2.SocialSecurity)),
                                new XAttribute("NPI", _prescribeService.Scrub(providerDirectory2.NPI)),
                                new XAttribute("PriorAuthorization", _prescribeService.Scrub(providerDirectory2.PriorAuthorization)),
                                new XAttribute("MutuallyDefined", _prescribeService.Scrub(providerDirectory2.MutuallyDefined)),
                                new XAttribute("ClinicName", _prescribeService.Scrub(providerDirectory2.ClinicName)),
                                new XAttribute("LastName", _prescribeService.Scrub(providerDirectory2.LastName)),
                                new XAttribute("FirstName", _prescribeService.Scrub(providerDirectory2.FirstName)),
                                new XAttribute("MiddleName", _prescribeService.Scrub(providerDirectory2.MiddleName)),
                                new XAttribute("Suffix", _prescribeService.Scrub(providerDirectory2.Suffix)),
                                new XAttribute("Prefix", _prescribeService.Scrub(providerDirectory2.Prefix)),
                                new XAttribute("SpecialtyQualifier", _prescribeService.Scrub(providerDirectory2.SpecialtyQualifier)),
                                new XAttribute("SpecialtyCode", _prescribeService.Scrub(providerDirectory2.SpecialtyCode)),
                                new XAttribute("Address1", _prescribeService.Scrub(providerDirectory2.Address.Address1)),
                                new XAttribute("Address2", _prescribeService.Scrub(providerDirectory2.Address.Address2)),
                                new XAttribute("City", _prescribeService.Scrub(providerDirectory2.Address.City)),
                                new XAttribute("State", _prescribeService.Scrub(providerDirectory2.Address.State)),
                                new XAttribute("Zip", _prescribeService.Scrub(providerDirectory2.Address.Zip)),
                                new XAttribute("Country", _prescribeService.Scrub(RxMessageCodes.SurescriptsCountryCode(providerDirectory2.Address.Country))),
                                new XAttribute("Email", _prescribeService.Scrub(providerDirectory2.Email)),
                                new XAttribute("Phone1", _prescribeService.Scrub(providerDirectory2.Phone1.PhoneNumber)),
                                new XAttribute("PhoneType1", _prescribeService.Scrub(providerDirectory2.Phone1.PhoneType)),
                                new XAttribute("Phone2", _prescribeService.Scrub(providerDirectory2.Phone2.PhoneNumber)),
                                new XAttribute("PhoneType2", _prescribeService.Scrub(providerDirectory2.Phone2.PhoneType)),
                                new XAttribute("Phone3", _prescribeService.Scrub(providerDirectory2.Phone3.PhoneNumber)),
                                new XAttribute("PhoneType3", _prescribeService.Scrub(providerDirectory2.Phone3.PhoneType)),
                                new XAttribute("Phone4", _prescribeService.Scrub(providerDirectory2.Phone4.PhoneNumber)),
                                new XAttribute("PhoneType4", _prescribeService.Scrub(providerDirectory2.Phone4.PhoneType)),
                                new XAttribute("Phone5", _prescribeService.Scrub(providerDirectory2.Phone5.PhoneNumber)),
                                new XAttribute("PhoneType5", _prescribeService.Scrub(providerDirectory2.Phone5.PhoneType)),
                                new XAttribute("Phone6", _prescribeService.Scrub(providerDirectory2.Phone6.PhoneNumber)),
                                new XAttribute("PhoneType6", _prescribeService.Scrub(providerDirectory2.Phone6.PhoneType)),
                                new XAttribute("Phone7", _prescribeService.Scrub(providerDirectory2.Phone7.PhoneNumber)),
                                new XAttribute("PhoneType7", _prescribeService.Scrub(providerDirectory2.Phone7.PhoneType)),
                                new XAttribute("Phone8", _prescribeService.Scrub(providerDirectory2.Phone8.PhoneNumber)),
                                new XAttribute("PhoneType8", _prescribeService.Scrub(providerDirectory2.Phone8.PhoneType)),
                                new XAttribute("DEAAuthorizingName", _prescribeService.Scrub(providerDirectory2.DEAAuthorizingName)),
                                new XAttribute("DirectAddress", _prescribeService.Scrub(providerDirectory2.DirectAddress)),
                                new XAttribute("OrganizationID", _prescribeService.Scrub(providerDirectory2.OrganizationID)),
                                new XAttribute("Data2000WaiverID", _prescribeService.Scrub(providerDirectory2.Data2000WaiverID)),
                                new XAttribute("HIN", _prescribeService.Scrub(providerDirectory2.HIN)),
                                new XAttribute("REMSHealthcareProviderEnrollmentID", _prescribeService.Scrub(providerDirectory2.REMSHealthcareProviderEnrollmentID)),
                                new XAttribute("StateControlSubstanceNumber", _prescribeService.Scrub(providerDirectory2.StateControlSubstanceNumber)),
                                new XAttribute("CertificateToPrescribe", _prescribeService.Scrub(providerDirectory2.CertificateToPrescribe))
                            )
                        ),
                        rvm.VisitUid == Guid.Empty ? null : new XElement("Visit",
                            new XAttribute("VisitUid", _prescribeService.Scrub(rvm.VisitUid)),
                            rvm.VisitUid == Guid.Empty || rvm.Visit.PatientUid == Guid.Empty ? null : new XElement("Patient",
                                new XAttribute("PersonUid", _prescribeService.Scrub(rvm.Visit.PatientUid)),
                                new XAttribute("FirstName", _prescribeService.Scrub(rvm.Visit.Patient.Person.FirstName)),
                                new XAttribute("LastName", _prescribeService.Scrub(rvm.Visit.Patient.Person.LastName)),
                                new XAttribute("MiddleName", _prescribeService.Scrub(rvm.Visit.Patient.Person.MiddleName)),
                                new XAttribute("Prefix", _prescribeService.Scrub(rvm.Visit.Patient.Person.Prefix)),
                                new XAttribute("Suffix", _prescribeService.Scrub(rvm.Visit.Patient.Person.Suffix)),
                                new XAttribute("FullName", _prescribeService.Scrub(rvm.Visit.Patient.Person.FullName)),
                                new XAttribute("Address1", _prescribeService.Scrub(rvm.Visit.Patient.Person.Address1.Address1)),
                                new XAttribute("Address2", _prescribeService.Scrub(rvm.Visit.Patient.Person.Address1.Address2)),
                                new XAttribute("City", _prescribeService.Scrub(rvm.Visit.Patient.Person.Address1.City)),
                                new XAttribute("State", _prescribeService.Scrub(rvm.Visit.Patient.Person.Address1.State)),
                                new XAttribute("Zip", _prescribeService.Scrub(rvm.Visit.Patient.Person.Address1.Zip)),
                                new XAttribute("Country", _prescribeService.Scrub(RxMessageCodes.SurescriptsCountryCode(rvm.Visit.Patient.Person.Address1.Country))),
                                new XAttribute("Phone1", _prescribeService.Scrub(rvm.Visit.Patient.Person.Phone1.PhoneNumber)),
                                new XAttribute("PhoneType1", _prescribeService.Scrub(rvm.Visit.Patient.Person.Phone1.PhoneType)),
                                new XAttribute("Phone2", _prescribeService.Scrub(rvm.Visit.Patient.Person.Phone2.PhoneNumber)),
                                new XAttribute("PhoneType2", _prescribeService.Scrub(rvm.Visit.Patient.Person.Phone2.PhoneType)),
                                new XAttribute("Phone3", _prescribeService.Scrub(rvm.Visit.Patient.Person.Phone3.PhoneNumber)),
                                new XAttribute("PhoneType3", _prescribeService.Scrub(rvm.Visit.Patient.Person.Phone3.PhoneType)),
                                new XAttribute("Phone4", _prescribeService.Scrub(rvm.Visit.Patient.Person.Phone4.PhoneNumber)),
                                new XAttribute("PhoneType4", _prescribeService.Scrub(rvm.Visit.Patient.Person.Phone4.PhoneType)),
                                new XAttribute("Gender", _prescribeService.Scrub(rvm.Visit.Patient.Person.Gender?.SurescriptsANSICode)),
                                new XAttribute("Birthdate", _prescribeService.Scrub(rvm.Visit.Patient.Person.Birthdate)),
                                new XAttribute("MaritalStatus", _prescribeService.Scrub(rvm.Visit.Patient.Person.MaritalStatus?.Name)),
                                new XAttribute("eRXHPatientConsent", _prescribeService.Scrub(false)), // False for now
                                new XAttribute("SocialSecurityNumber", _prescribeService.Scrub(rvm.Visit.Patient.Person.SocialSecurityNumber)),
                                new XAttribute("ExternalID", _prescribeService.Scrub(rvm.Visit.Patient.ExternalID)),
                                patienteRxEligibility == null ? null : new XElement("PatienteRxEligibility",
                                    new XAttribute("PatienteRxEligibilityUid", _prescribeService.Scrub(patienteRxEligibility.PatienteRxEligibilityUid)),
                                    new XAttribute("PatientUid", _prescribeService.Scrub(patienteRxEligibility.PatientUid)),
                                    new XAttribute("RelationshipCode", _prescribeService.Scrub(patienteRxEligibility.RelationshiptoCardHolder)),
                                    new XAttribute("Name", _prescribeService.Scrub(patienteRxEligibility.Name)),
                                    new XAttribute("PayorID", _prescribeService.Scrub(patienteRxEligibility.PayorID)),
                                    new XAttribute("HealthPlanName", _prescribeService.Scrub(patienteRxEligibility.HealthPlanName)),
                                    new XAttribute("HealthPlanID", _prescribeService.Scrub(patienteRxEligibility.HealthPlanID)),
                                    new XAttribute("GroupName", _prescribeService.Scrub(patienteRxEligibility.GroupName)),
                                    new XAttribute("GroupID", _prescribeService.Scrub(patienteRxEligibility.GroupID)),
                                    new XAttribute("CardholderID", _prescribeService.Scrub(patienteRxEligibility.CardholderID)),
                                    new XAttribute("CardholderName", _prescribeService.Scrub(patienteRxEligibility.CardholderName)),
                                    new XAttribute("SubscriberID", _prescribeService.Scrub(patienteRxEligibility.SubscriberID)),
                                    new XAttribute("EffectiveDate", _prescribeService.Scrub(patienteRxEligibility.EffectiveDate)),
                                    new XAttribute("ExpirationDate", _prescribeService.Scrub(patienteRxEligibility.ExpirationDate)),
                                    new XAttribute("EligibilityDate", _prescribeService.Scrub(patienteRxEligibility.EligibilityDate)),
                                    new XAttribute("MailOrderEligible", _prescribeService.Scrub(patienteRxEligibility.MailOrderEligible)),
                                    new XAttribute("PharmacyEligible", _prescribeService.Scrub(patienteRxEligibility.PharmacyEligible)),
                                    new XAttribute("LastName", _prescribeService.Scrub(patienteRxEligibility.LastName)),
                                    new XAttribute("FirstName", _prescribeService.Scrub(patienteRxEligibility.FirstName)),
                                    new XAttribute("MiddleName", _prescribeService.Scrub(patienteRxEligibility.MiddleName)),
                                    new XAttribute("Prefix", _prescribeService.Scrub(patienteRxEligibility.Prefix)),
                                    new XAttribute("Suffix", _prescribeService.Scrub(patienteRxEligibility.Suffix)),
                                    new XAttribute("Address1", _prescribeService.Scrub(patienteRxEligibility.Address1)),
                                    new XAttribute("Address2", _prescribeService.Scrub(patienteRxEligibility.Address2)),
                                    new XAttribute("City", _prescribeService.Scrub(patienteRxEligibility.City)),
                                    new XAttribute("State", _prescribeService.Scrub(patienteRxEligibility.State)),
                                    new XAttribute("Zip", _prescribeService.Scrub(patienteRxEligibility.Zip)),
                                    new XAttribute("Bin", _prescribeService.Scrub(patienteRxEligibility.Bin)),
                                    new XAttribute("Pcn", _prescribeService.Scrub(patienteRxEligibility.Pcn)),
                                    new XAttribute("InsuranceTypeCode", _prescribeService.Scrub(patienteRxEligibility.InsuranceTypeCode)),
                                    new XAttribute("InterchangeControlNumber", _prescribeService.Scrub(patienteRxEligibility.InterchangeControlNumber))
                                )
                            ),
                            listServiceSite == null ? null : new XElement("ServiceSite",
                                new XAttribute("ServiceSiteUid", _prescribeService.Scrub(listServiceSite.ServiceSiteUid)),
                                new XAttribute("Address1", _prescribeService.Scrub(listServiceSite.Address.Address1)),
                                new XAttribute("Address2", _prescribeService.Scrub(listServiceSite.Address.Address2)),
                                new XAttribute("City", _prescribeService.Scrub(listServiceSite.Address.City)),
                                new XAttribute("State", _prescribeService.Scrub(listServiceSite.Address.State)),
                                new XAttribute("Zip", _prescribeService.Scrub(listServiceSite.Address.Zip)),
                                new XAttribute("Country", _prescribeService.Scrub(RxMessageCodes.SurescriptsCountryCode(listServiceSite.Address.Country))),
                                new XAttribute("Phone1", _prescribeService.Scrub(listServiceSite.Phone1.PhoneNumber)),
                                new XAttribute("PhoneType1", _prescribeService.Scrub(listServiceSite.Phone1.PhoneType)),
                                new XAttribute("Phone2", _prescribeService.Scrub(listServiceSite.Phone2.PhoneNumber)),
                                new XAttribute("PhoneType2", _prescribeService.Scrub(listServiceSite.Phone2.PhoneType)),
                                new XAttribute("Phone3", _prescribeService.Scrub(listServiceSite.Phone3.PhoneNumber)),
                                new XAttribute("PhoneType3", _prescribeService.Scrub(listServiceSite.Phone3.PhoneType)),
                                new XAttribute("Phone4", _prescribeService.Scrub(listServiceSite.Phone4.PhoneNumber)),
                                new XAttribute("PhoneType4", _prescribeService.Scrub(listServiceSite.Phone4.PhoneType))
                            )
                        )
                    ),
                    observationValues == null || observationValues.Count == 0 ? null : new XElement("ObservationValues",
                        observationValues.OrderBy(x => x.ObservationItemUid).Select(obs => new XElement(
                            "ObservationValue",
                            new XAttribute("ObservationValueUid", _prescribeService.Scrub(obs.ObservationValueUid)),
                            new XAttribute("ObservationItemUid", _prescribeService.Scrub(obs.ObservationItemUid)),
                            new XAttribute("PerformDate", _prescribeService.Scrub(obs.PerformDate)),
                            new XAttribute("Name", _prescribeService.Scrub(obs.Name)),
                            new XAttribute("MetricValue1", _prescribeService.Scrub(obs.MetricValue1)),
                            new XAttribute("EnglishValue1", _prescribeService.Scrub(obs.EnglishValue1))
                        ))),
                    practiceSettings == null ? null : new XElement("PracticeSettings", 
                        new XAttribute("PracticeSettingsUid", _prescribeService.Scrub(practiceSettings.PracticeSettingsUid)),
                        new XAttribute("Practice", _prescribeService.Scrub(practiceSettings.Name)),
                        new XAttribute("Address1", _prescribeService.Scrub(practiceSettings.MainAddress.Address1)),
                        new XAttribute("Address2", _prescribeService.Scrub(practiceSettings.MainAddress.Address2)),
                        new XAttribute("City", _prescribeService.Scrub(practiceSettings.MainAddress.City)),
                        new XAttribute("State", _prescribeService.Scrub(practiceSettings.MainAddress.State)),
                        new XAttribute("Zip", _prescribeService.Scrub(practiceSettings.MainAddress.Zip)),
                        new XAttribute("Country", _prescribeService.Scrub(RxMessageCodes.SurescriptsCountryCode(practiceSettings.MainAddress.Country))),
                        new XAttribute("Phone", _prescribeService.Scrub(practiceSettings.MainPhone.PhoneNumber)),
                        new XAttribute("PhoneType", _prescribeService.Scrub(practiceSettings.MainPhone.PhoneType))
                    ),
                    tc == null ? null : new XElement("TransmissionConfiguration",
                        new XAttribute("TransmissionConfigurationUid", _prescribeService.Scrub(SystemGuid.ListIntegrationPartnerPatientRxNotificationUid)),
                        new XAttribute("NorsaviaClientID", _prescribeService.Scrub(tc.NorsaviaClientID)),
                        new XAttribute("NorsaviaMachineID", _prescribeService.Scrub(tc.NorsaviaMachineID)),
                        new XAttribute("NorsaviaInboundConnectionID", _prescribeService.Scrub(tc.NorsaviaInboundConnectionID)),
                        new XAttribute("NorsaviaOutboundConnectionID", _prescribeService.Scrub(tc.NorsaviaOutboundConnectionID)),
                        new XAttribute("NorsaviaUsername", _prescribeService.Scrub(tc.NorsaviaUsername)),
                        new XAttribute("NorsaviaPassword", _prescribeService.Scrub(tc.NorsaviaPassword))
                    )
                )
            );
            // The document is returned without being sent or saved. The
            // TransmissionConfigurationUid attribute carries the system uid the configuration was
            // looked up by, not a field of tc. DosageSuppress and FrequencySuppress both take the
            // same HasFreeFormTextInSig result for each SIG detail. eRXHPatientConsent is written
            // as a constant false, independent of the PatientRxNotificationConsentObtained
            // attribute.
            return xDoc;
        }
        #endregion Methods
    }
}
