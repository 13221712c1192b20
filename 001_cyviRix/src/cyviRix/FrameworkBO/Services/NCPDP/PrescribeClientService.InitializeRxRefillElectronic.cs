/*
 * Prepares one pharmacy refill request item for the user to review and answer. InitializeRxRefill
 * skips finished work, then sends manual contact and fax items down the manual path and all other
 * items down the electronic path. Each path first fills the item and then works out its warnings.
 * Electronic filling matches the request to the patient's medication history and sets the service
 * site, pharmacy, supervisor, refill count, DAW and request note. It then sets IsInitialized, so
 * later calls keep those values until a reinitialize or a patient change clears the flag. The
 * warning pass rebuilds Warnings and CanAccept on every call and reads the ids that filling
 * stored, so filling must run first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Neo.Core;
using Neo.Framework;
using cyviRix.Prm.BusinessObject;
using cyviRix.Prm.BusinessObject.NonEntityObjects.NCPDP.Script;

namespace cyviRix.FrameworkBO.Services.NCPDP
{
    public partial class PrescribeClientService : IPrescribeClientService
    {
        /// <summary>
        /// Entry point for one item of a refill message. The message's context and creation time
        /// are passed down to both steps.
        /// </summary>
        public void InitializeRxRefill(Message_Rx_Refill_Request msg, MessageRxRefillData.RxRefillItem rxRefillItem, Guid patientUid, bool reinitialize = false)
        {
            // A non-null DateCompletedNull or a processed workflow means the request is already
            // answered, so the item is left exactly as it is, warnings included.
            if (msg.DateCompletedNull != null || rxRefillItem.RxWorkflowProcessed)
            {
                return;
            }

            // Clearing the flag makes the electronic path redo its matching instead of returning
            // early at its IsInitialized check.
            if (reinitialize)
            {
                rxRefillItem.IsInitialized = false;
            }

            if (rxRefillItem.RefillRequestSource == MessageRxRefillData.RequestSource.ManualContact ||
                rxRefillItem.RefillRequestSource == MessageRxRefillData.RequestSource.ManualFax)
            {
                // The fax header text is copied only while ManualRequestComment is empty. Once it
                // is set, later calls skip this block and keep whatever the comment holds.
                if (rxRefillItem.RefillRequestSource == MessageRxRefillData.RequestSource.ManualFax && 
                    string.IsNullOrEmpty(rxRefillItem.ManualRequestComment) && 
                    !string.IsNullOrEmpty(msg.Header))
                {
                    string faxBody = msg.Header;
                    // Turns CRLF and lone CR into LF so the single "\n" search below finds the
                    // first line break whatever line endings the header uses.
                    faxBody = faxBody.Replace("\r\n", "\n").Replace("\r", "\n");

                    if (faxBody.Contains("\n"))
                    {
                        // Drops the first line of the header. For example,
                        // "Line1\r\nLine2\r\nLine3" becomes "Line2\nLine3". A header with no line
                        // break is not copied at all.
                        faxBody = faxBody.Substring(faxBody.IndexOf("\n") + 1);

                        // A header whose only line break is at the end leaves an empty string
                        // here, so neither field is set.
                        if (!string.IsNullOrEmpty(faxBody))
                        {
                            rxRefillItem.ManualRequestComment = faxBody;
                            rxRefillItem.PharmacyRequestNote = faxBody;
                        }
                    }
                }

                InitializeRxRefillManual(msg.Context, rxRefillItem, patientUid);
                SetRxRefillWarningsManual(msg.Context, rxRefillItem, patientUid, msg.CreatedDateTime);
            }
            else
            {
                InitializeRxRefillElectronic(msg.Context, rxRefillItem, patientUid);
                SetRxRefillWarningsElectronic(msg.Context, rxRefillItem, patientUid, msg.CreatedDateTime);
            }
        }

        /// <summary>
        /// Clears the matched and derived fields so the item can be matched again. Unlike
        /// ResetRxRefill, it also clears VisitPrescription and IsInitialized, and it keeps
        /// PharmacyRequestType and PharmacyRequestNote.
        /// </summary>
        public void ResetUnmatched(MessageRxRefillData.RxRefillItem rxRefillItem)
        {
            rxRefillItem.medid = null;
            rxRefillItem.MedicationSIGUid = Guid.Empty;
            rxRefillItem.RefillQuantity = null;
            rxRefillItem.DAW = false;
            rxRefillItem.CanAccept = false;

            rxRefillItem.Warnings = new List<string>();

            rxRefillItem.RelVisitMedicationUid = Guid.Empty;
            rxRefillItem.IsNonElectronicAcceptResponse = false;
            rxRefillItem.IsDenyWithNewForIllegalEPCSReplace = false;
            rxRefillItem.IsDenyWithNewProviderChange = false;
            rxRefillItem.VisitPrescription = null;
            rxRefillItem.IsInitialized = false;

            // Manual items keep their patient medication link. Only electronic items lose it.
            if (rxRefillItem.RefillRequestSource != MessageRxRefillData.RequestSource.ManualContact &&
                rxRefillItem.RefillRequestSource != MessageRxRefillData.RequestSource.ManualFax)
            {
                rxRefillItem.RelPatientMedicationUid = Guid.Empty;
            }
        }

        /// <summary>
        /// Wipes the matched medication, refill values, request type and note, and the response
        /// flags. It leaves IsInitialized as it is, so InitializeRxRefillElectronic sets the flag
        /// itself after calling this. The warning pass also calls it when a blocking check fails,
        /// so a rejected item carries no medication data.
        /// </summary>
        private void ResetRxRefill(MessageRxRefillData.RxRefillItem rxRefillItem)
        {
            rxRefillItem.medid = null;
            rxRefillItem.MedicationSIGUid = Guid.Empty;
            rxRefillItem.RefillQuantity = null;
            rxRefillItem.DAW = false;
            rxRefillItem.CanAccept = false;

            rxRefillItem.Warnings = new List<string>();

            rxRefillItem.PharmacyRequestType = null;
            rxRefillItem.PharmacyRequestNote = null;

            rxRefillItem.RelVisitMedicationUid = Guid.Empty;
            rxRefillItem.IsNonElectronicAcceptResponse = false;
            rxRefillItem.IsDenyWithNewForIllegalEPCSReplace = false;
            rxRefillItem.IsDenyWithNewProviderChange = false;

            if (rxRefillItem.RefillRequestSource != MessageRxRefillData.RequestSource.ManualContact &&
                rxRefillItem.RefillRequestSource != MessageRxRefillData.RequestSource.ManualFax)
            {
                rxRefillItem.RelPatientMedicationUid = Guid.Empty;
            }
        }

        /// <summary>
        /// Fills an electronic item from its parsed request message and the patient's history. Most
        /// fields are first reset, then set from the message, with the matched history record as
        /// the fallback.
        /// </summary>
        private void InitializeRxRefillElectronic(ObjectContext objectContext, 
                                                  MessageRxRefillData.RxRefillItem rxRefillItem, 
                                                  Guid patientUid)
        {
            // With no patient chosen, only the pharmacy and service site are worked out.
            // IsInitialized stays unset, so matching runs again on the next call once a patient is
            // given.
            if (patientUid == Guid.Empty)
            {
                ResetRxRefill(rxRefillItem);
                rxRefillItem.PharmacyUid = GetPharmacyFromMasterPharmacy(objectContext, rxRefillItem.MasterPharmacyUid);

                // Service site lookup order without a patient: keep the existing value, else use
                // the site tied to the requesting prescriber's SPI, else use the provider's
                // default site.
                if (rxRefillItem.ServiceSiteUid == Guid.Empty)
                {
                    rxRefillItem.ServiceSiteUid = _prescribeService.GetServiceSiteUidFromSPI(objectContext, rxRefillItem.RequestInfo.ProviderID);
                }

                if (rxRefillItem.ServiceSiteUid == Guid.Empty && rxRefillItem.ProviderUid != Guid.Empty)
                {
                    Provider provider = new ProviderFactory(objectContext).FindObject(rxRefillItem.ProviderUid);

                    if (provider != null && provider.DefaultServiceSiteUid != Guid.Empty)
                    {
                        rxRefillItem.ServiceSiteUid = provider.DefaultServiceSiteUid;
                    }
                }

                return;
            }

            // A stored match that belongs to another patient means the patient changed. Clearing
            // the match and the flag forces the full matching below. If the record is not found,
            // the id is kept.
            if (rxRefillItem.RelPatientMedicationUid != Guid.Empty)
            {
                RelPatientMedication existingMedication = new RelPatientMedicationFactory(objectContext).FindObject(rxRefillItem.RelPatientMedicationUid);

                if (existingMedication != null && existingMedication.PatientUid != patientUid)
                {
                    rxRefillItem.RelPatientMedicationUid = Guid.Empty;
                    rxRefillItem.MedicationSIGUid = Guid.Empty;
                    rxRefillItem.IsInitialized = false;
                }
            }

            if (rxRefillItem.IsInitialized)
            {
                return;
            }

            // Resetting before matching keeps values from an earlier round from surviving into
            // this one.
            ResetRxRefill(rxRefillItem);
            rxRefillItem.IsInitialized = true;

            var rxMessageFromRxRefillRequest = rxRefillItem.RxMessageFromRxRefillRequest;
            // The dispensed medication is preferred. The ?? falls back to the prescribed one when
            // the dispensed part is missing or returns no code.
            string ndc = rxMessageFromRxRefillRequest?.Body?.MedicationDispensed?.GetNDC() ?? rxMessageFromRxRefillRequest?.Body?.MedicationPrescribed?.GetNDC();
            string rxNorm = rxMessageFromRxRefillRequest?.Body?.MedicationDispensed?.GetRxNorm() ?? rxMessageFromRxRefillRequest?.Body?.MedicationPrescribed?.GetRxNorm();

            int? medid = rxMessageFromRxRefillRequest?.Body?.MedicationDispensed?.GetMedId(objectContext) ?? rxMessageFromRxRefillRequest?.Body?.MedicationPrescribed?.GetMedId(objectContext);

            if (medid != null)
            {
                rxRefillItem.medid = medid;
            }

            // Looks up the original prescription in this patient's history by the related message
            // id and the NDC and RxNorm codes taken above. A null result leaves the item
            // unmatched.
            RelPatientMedication relPatientMedication = _prescribeService.MatchOriginalRx(objectContext, 
                                                                                          patientUid,
                                                                                          rxRefillItem.RequestInfo.RelatesToMessageID,
                                                                                          ndc,
                                                                                          rxNorm);

            // From here the service site is taken from the first source that gives one: the
            // existing value, the SPI lookup, the original visit, the patient record, then the
            // provider's default. Each step runs only while the site is still empty.
            if (rxRefillItem.ServiceSiteUid == Guid.Empty)
            {
                rxRefillItem.ServiceSiteUid = _prescribeService.GetServiceSiteUidFromSPI(objectContext, rxRefillItem.RequestInfo.ProviderID);
            }

            if (relPatientMedication != null)
            {
                // A medid from the message wins. The history's FDB medid, and with it rmid, is
                // used only when the message gave none and the history value is positive.
                if (rxRefillItem.medid == null && relPatientMedication.MedicationSIG.FDB_MEDID > 0)
                {
                    rxRefillItem.medid = relPatientMedication.MedicationSIG.FDB_MEDID;
                    rxRefillItem.rmid = relPatientMedication.MedicationSIG.FDB_RMIDNull;
                }

                rxRefillItem.RelPatientMedicationUid = relPatientMedication.RelPatientMedicationUid;
                rxRefillItem.MedicationSIGUid = relPatientMedication.MedicationSIGUid;

                // The visit record may not be found. The null check below guards against that.
                RelVisitMedication relVisitMedication = new RelVisitMedicationFactory(objectContext).FindObject(relPatientMedication.RelVisitMedicationUid);

                if (rxRefillItem.ServiceSiteUid == Guid.Empty && relVisitMedication != null)
                {
                    rxRefillItem.ServiceSiteUid = relVisitMedication.Visit.ServiceSiteUid;
                }
            }

            if (rxRefillItem.ServiceSiteUid == Guid.Empty && patientUid != Guid.Empty)
            {
                Patient patient = new PatientFactory(objectContext).FindObject(patientUid);

                if (patient != null)
                {
                    rxRefillItem.ServiceSiteUid = patient.ServiceSiteUid;
                }
            }

            if (rxRefillItem.ServiceSiteUid == Guid.Empty && rxRefillItem.ProviderUid != Guid.Empty)
            {
                Provider provider = new ProviderFactory(objectContext).FindObject(rxRefillItem.ProviderUid);

                if (provider != null && provider.DefaultServiceSiteUid != Guid.Empty)
                {
                    rxRefillItem.ServiceSiteUid = provider.DefaultServiceSiteUid;
                }
            }

            // The pharmacy on the original sig is reused only if it belongs to the same master
            // pharmacy as the request. Otherwise the pharmacy is resolved from the request's
            // master pharmacy.
            if (relPatientMedication != null &&
                relPatientMedication.MedicationSIGUid != Guid.Empty &&
                relPatientMedication.MedicationSIG.PharmacyUid != Guid.Empty &&
                relPatientMedication.MedicationSIG.Pharmacy.MasterPharmacyUid == rxRefillItem.MasterPharmacyUid)
            {
                rxRefillItem.PharmacyUid = relPatientMedication.MedicationSIG.PharmacyUid;
            }
            else
            {
                rxRefillItem.PharmacyUid = GetPharmacyFromMasterPharmacy(objectContext, rxRefillItem.MasterPharmacyUid);
            }

            // A missing message or body leaves no requested supervisor.
            rxRefillItem.RequestSupervisingProviderUid = _prescribeService.MatchRxProvider(objectContext, rxMessageFromRxRefillRequest?.Body?.Supervisor);

            // An empty match leaves SupervisingProviderUid as it was. ResetRxRefill does not clear
            // that field.
            if (rxRefillItem.RequestSupervisingProviderUid != Guid.Empty)
            {
                rxRefillItem.SupervisingProviderUid = rxRefillItem.RequestSupervisingProviderUid;
            }

            // Only the first entry of the pharmacy's requested refills is read. With no entries,
            // RefillQuantity stays null from the reset.
            if (rxMessageFromRxRefillRequest != null &&
                rxMessageFromRxRefillRequest.Body != null &&
                rxMessageFromRxRefillRequest.Body.MedicationDispensed != null &&
                rxMessageFromRxRefillRequest.Body.MedicationDispensed.PharmacyRequestedRefills != null &&
                rxMessageFromRxRefillRequest.Body.MedicationDispensed.PharmacyRequestedRefills.Length > 0)
            {
                short refills;

                if (short.TryParse(rxMessageFromRxRefillRequest.Body.MedicationDispensed.PharmacyRequestedRefills[0], out refills))
                {
                    // The parsed number minus one is stored. For example, "3" gives 2 and "0"
                    // gives -1. A value that does not parse falls back to the original sig's
                    // refill quantity.
                    rxRefillItem.RefillQuantity = (short)(refills - 1);
                }
                else if (relPatientMedication != null && relPatientMedication.MedicationSIGUid != Guid.Empty)
                {
                    rxRefillItem.RefillQuantity = relPatientMedication.MedicationSIG.RefillQuantityNull;
                }
            }

            if (rxMessageFromRxRefillRequest != null &&
                rxMessageFromRxRefillRequest.Body != null &&
                rxMessageFromRxRefillRequest.Body.MedicationDispensed != null && 
                !string.IsNullOrEmpty(rxMessageFromRxRefillRequest.Body.MedicationDispensed.Substitutions))
            {
                // Code "0" clears DAW and "1" sets it. Any other non-empty code copies
                // DispenseAsWritten from the original sig. An empty code leaves DAW false from the
                // reset.
                switch (rxMessageFromRxRefillRequest.Body.MedicationDispensed.Substitutions)
                {
                    case "0":
                        rxRefillItem.DAW = false;
                        break;

                    case "1":
                        rxRefillItem.DAW = true;
                        break;

                    default:
                        if (relPatientMedication != null && relPatientMedication.MedicationSIGUid != Guid.Empty)
                        {
                            rxRefillItem.DAW = relPatientMedication.MedicationSIG.DispenseAsWritten;
                        }
                        break;
                }
            }

            // Without a body, the request type and note stay null from the reset.
            if (rxMessageFromRxRefillRequest?.Body == null)
            {
                return;
            }

            rxRefillItem.PharmacyRequestType = rxMessageFromRxRefillRequest.Body.GetRefillRequestType();
            rxRefillItem.PharmacyRequestNote = rxMessageFromRxRefillRequest.Body.GetRefillRequestNote();

            string followUpNote = RxMessageCodes.FollowUpRequest(rxMessageFromRxRefillRequest.Body.FollowUpRequest);

            if (!string.IsNullOrEmpty(followUpNote))
            {
                // When the note is null, C# concatenation treats it as empty, so the result is two
                // spaces followed by the follow-up text.
                rxRefillItem.PharmacyRequestNote += "  " + followUpNote;
            }
        }


        /// <summary>
        /// Rebuilds the warning list and CanAccept from the values that filling stored. CanAccept
        /// starts true and only blocking checks set it false. The checks for an inactive provider
        /// or patient, discontinued or obsolete drugs, patient info mismatch, elapsed time,
        /// duplicates and financial center add warnings only.
        /// </summary>
        private void SetRxRefillWarningsElectronic(ObjectContext objectContext, 
                                                   MessageRxRefillData.RxRefillItem rxRefillItem, 
                                                   Guid patientUid, 
                                                   DateTime messageCreatedDateTime)
        {
            rxRefillItem.Warnings = new List<string>();
            rxRefillItem.CanAccept = true;

            // With no patient, the item is wiped and this single warning is the whole result.
            if (patientUid == Guid.Empty)
            {
                ResetRxRefill(rxRefillItem);
                rxRefillItem.Warnings.Add("Patient not selected.");
                rxRefillItem.CanAccept = false;
                return;
            }

            // Only one of the two "Unable to match" warnings can appear. This one needs an empty
            // id, and the one below needs a found record.
            if (rxRefillItem.RelPatientMedicationUid == Guid.Empty)
            {
                rxRefillItem.Warnings.Add("Unable to match refill request with medication history for the patient.");
                rxRefillItem.CanAccept = false;
            }

            RelPatientMedication relPatientMedication = rxRefillItem.RelPatientMedicationUid == Guid.Empty ? null : new RelPatientMedicationFactory(objectContext).FindObject(rxRefillItem.RelPatientMedicationUid);

            if (relPatientMedication != null)
            {
                // A record with no sig or for another patient counts as unmatched. The reset
                // clears the electronic link, and the later checks skip because the local is
                // nulled.
                if (relPatientMedication.MedicationSIGUid == Guid.Empty || relPatientMedication.PatientUid != patientUid)
                {
                    relPatientMedication = null;
                    ResetRxRefill(rxRefillItem);
                    rxRefillItem.Warnings.Add("Unable to match refill request with medication history for the patient.");
                    rxRefillItem.CanAccept = false;
                }
            }

            // A matched sig without a positive FDB medid blocks the response.
            if (relPatientMedication != null && relPatientMedication.MedicationSIG.FDB_MEDID <= 0)
            {
                ResetRxRefill(rxRefillItem);
                rxRefillItem.Warnings.Add("Unable to match request to an FDB medication.");
                rxRefillItem.CanAccept = false;
            }

            // The local pharmacy, its master pharmacy and the clearinghouse must all be known
            // before the response can be sent.
            if (rxRefillItem.PharmacyUid == Guid.Empty ||
                rxRefillItem.MasterPharmacyUid == Guid.Empty ||
                rxRefillItem.PharmacyClearinghouseUid == Guid.Empty)
            {
                rxRefillItem.Warnings.Add("Pharmacy not available.");
                rxRefillItem.CanAccept = false;
            }

            if (rxRefillItem.ProviderUid == Guid.Empty)
            {
                ResetRxRefill(rxRefillItem);
                rxRefillItem.Warnings.Add("Provider not available.");
                rxRefillItem.CanAccept = false;
            }
            else
            {
                Provider provider = new ProviderFactory(objectContext).FindObject(rxRefillItem.ProviderUid);

                if (provider == null ||
                    provider.Inactive ||
                    provider.Person.Inactive ||
                    provider.Person.UserPRMPerson == null ||
                    provider.Person.UserPRMPerson.Inactive)
                {
                    // An inactive provider, person or user account adds a warning unless the
                    // response is already Deny. It never clears CanAccept.
                    if (rxRefillItem.AcceptRefillRequest != (int)MessageRxRefillData.AcceptRefillRequest.Deny)
                    {
                        rxRefillItem.Warnings.Add("Provider is inactive.");
                    }
                }
            }

            // A supervisor id that does not resolve to a provider wipes the item and blocks it. An
            // empty id skips the check.
            if (rxRefillItem.SupervisingProviderUid != Guid.Empty)
            {
                Provider supervisor = new ProviderFactory(objectContext).FindObject(rxRefillItem.SupervisingProviderUid);

                if (supervisor == null)
                {
                    ResetRxRefill(rxRefillItem);
                    rxRefillItem.Warnings.Add("Supervisor not available.");
                    rxRefillItem.CanAccept = false;
                }
            }

            if (relPatientMedication != null)
            {
                // A discontinue reason of Refilled is expected for a refilled drug, so only other
                // reasons are reported. The history note is appended in parentheses when present.
                if (relPatientMedication.MedicationSIG.DiscontinueReasonUid != Guid.Empty &&
                    relPatientMedication.MedicationSIG.DiscontinueReasonUid != SystemGuid.DiscontinueReason_Refilled)
                {
                    rxRefillItem.Warnings.Add($"Requested medication being refilled was Discontinued.  Reason: {relPatientMedication.MedicationSIG.DiscontinueReason.Name} {(!string.IsNullOrEmpty(relPatientMedication.Notes) ? $"({relPatientMedication.Notes})" : "")}");
                }

                RxMessage<RxRenewalRequest> rxMessageFromRxRefillRequest = rxRefillItem.RxMessageFromRxRefillRequest;
                string ndc = rxMessageFromRxRefillRequest?.Body?.MedicationDispensed?.GetNDC() ?? rxMessageFromRxRefillRequest?.Body?.MedicationPrescribed?.GetNDC();
                string warningMessage = string.Empty;
                IEntityObjectList<ViewFindNDC> ndcs = _prescribeService.GetViewFindNDC(objectContext, ndc);
                // The check writes its text through the ref argument. An empty string means no
                // later discontinue was found.
                _prescribeService.CheckForLaterDiscontinue(relPatientMedication.RelPatientMedicationUid, relPatientMedication, ndcs, ref warningMessage);

                if (!string.IsNullOrEmpty(warningMessage))
                {
                    rxRefillItem.Warnings.Add(warningMessage);
                }

                // Only the first dispensable row for the medid is checked. A status code other
                // than "0" or any obsolete date marks the drug as obsolete.
                FDB_Dispensable dispensable = new FDB_DispensableFactory(objectContext).FindFirst("medid = {0}", relPatientMedication.MedicationSIG.FDB_MEDID);

                if (dispensable != null)
                {
                    if (dispensable.statuscode != "0" || !string.IsNullOrEmpty(dispensable.obsoletedate))
                    {
                        rxRefillItem.Warnings.Add("Requested medication being refilled is obsolete.");
                    }
                }

                // A non-empty result names a later medication in the history. Its full SIG text is
                // quoted in the warning when it has one.
                Guid checkautomap = _prescribeService.AutomapMedicationNDCConflict(relPatientMedication, ndc);
                if (checkautomap != Guid.Empty)
                {
                    var checkRx = new RelPatientMedicationFactory(objectContext).FindObject(checkautomap);
                    if (checkRx != null)
                    {
                        rxRefillItem.Warnings.Add($"A prescription within the same drug class was prescribed after the date of the requested medication being refilled.  {(checkRx.MedicationSIGUid != Guid.Empty && !string.IsNullOrEmpty(checkRx.MedicationSIG.FullTextSIG) ? $"({checkRx.MedicationSIG.FullTextSIG})" : "")}");
                    }
                }
            }
            else
            {
                // With no history match, the obsolete check uses the medid from the message
                // instead, and only when it is positive.
                RxMessage<RxRenewalRequest> rxMessageFromRxRefillRequest = rxRefillItem.RxMessageFromRxRefillRequest;
                int? medid = rxMessageFromRxRefillRequest?.Body?.MedicationDispensed?.GetMedId(objectContext) ?? rxMessageFromRxRefillRequest?.Body?.MedicationPrescribed?.GetMedId(objectContext);

                if (medid != null && medid.Value > 0)
                {
                    FDB_Dispensable dispensable = new FDB_DispensableFactory(objectContext).FindFirst("medid = {0}", medid.Value);

                    if (dispensable != null)
                    {
                        if (dispensable.statuscode != "0" || !string.IsNullOrEmpty(dispensable.obsoletedate))
                        {
                            rxRefillItem.Warnings.Add("Requested medication being refilled is obsolete.");
                        }
                    }
                }
            }

            Patient patient = patientUid == Guid.Empty ? null : new PatientFactory(objectContext).FindObject(patientUid);

            if (patient != null)
            {
                if (patient.Inactive)
                {
                    rxRefillItem.Warnings.Add("Patient is inactive");
                }

                List<string> mismatch = new List<string>();

                // Names are compared without regard to case through ToUpper. Two missing names
                // count as equal, and a name missing on one side only counts as a mismatch.
                if (patient.Person.FirstName?.ToUpper() != rxRefillItem.RxMessageFromRxRefillRequest?.Body?.Patient?.Person?.Name?.FirstName?.ToUpper())
                {
                    mismatch.Add("FirstName");
                }

                if (patient.Person.LastName?.ToUpper() != rxRefillItem.RxMessageFromRxRefillRequest?.Body?.Patient?.Person?.Name?.LastName?.ToUpper())
                {
                    mismatch.Add("LastName");
                }

                NeoDate birthdate = patient.Person.Birthdate;
                if (birthdate != rxRefillItem.RxMessageFromRxRefillRequest?.Body?.Patient?.DateOfBirth)
                {
                    mismatch.Add("DOB");
                }

                // Gender is compared only when both sides have a code. The message code is not
                // upper-cased, so "m" from the pharmacy counts as a mismatch. Any local code other
                // than M or F is expected to appear as "U".
                if (!string.IsNullOrEmpty(patient.Person?.Gender?.SurescriptsANSICode) && !string.IsNullOrEmpty(rxRefillItem.RxMessageFromRxRefillRequest?.Body?.Patient?.GenderCode))
                {
                    switch (patient.Person?.Gender?.SurescriptsANSICode?.ToUpper())
                    {
                        case "M":
                            if (rxRefillItem.RxMessageFromRxRefillRequest?.Body?.Patient?.GenderCode != "M")
                            {
                                mismatch.Add("Gender");
                            }
                            break;

                        case "F":
                            if (rxRefillItem.RxMessageFromRxRefillRequest?.Body?.Patient?.GenderCode != "F")
                            {
                                mismatch.Add("Gender");
                            }
                            break;

                        default:
                            if (rxRefillItem.RxMessageFromRxRefillRequest?.Body?.Patient?.GenderCode != "U")
                            {
                                mismatch.Add("Gender");
                            }
                            break;
                    }
                }

                // Dashes are removed only from the stored SSN, so "123-45-6789" matches an
                // identifier of "123456789". Each differing SSN identification adds its own "SSN"
                // entry.
                if (!string.IsNullOrEmpty(patient.Person?.SocialSecurityNumber))
                {
                    if (rxRefillItem.RxMessageFromRxRefillRequest?.Body?.Patient?.Person?.Identifications != null)
                    {
                        foreach (RxIdentification id in rxRefillItem.RxMessageFromRxRefillRequest?.Body?.Patient?.Person?.Identifications)
                        {
                            if (id.Type == RxIdentification.RxIdentificationType.SocialSecurityNumber &&
                                patient.Person.SocialSecurityNumber.Replace("-", "") != id.Identifier)
                            {
                                mismatch.Add("SSN");
                            }
                        }
                    }
                }

                // All mismatches go into one warning, for example "Patient info mismatch:
                // FirstName, DOB.".
                if (mismatch.Count > 0)
                {
                    rxRefillItem.Warnings.Add($"Patient info mismatch: {string.Join(", ", mismatch)}.");
                }
            }

            int hoursStale = _prescribeService.GetRefillResponseHoursStale(objectContext);

            // With hoursStale = 48, a message created 50 hours ago falls before now minus 48 hours
            // and gets the warning. One created 47 hours ago does not.
            if (DateTime.Now.AddHours(-hoursStale) > messageCreatedDateTime)
            {
                rxRefillItem.Warnings.Add($"Elapsed time for refill request exceeds best practices of responding within {hoursStale} hours.");
            }

            // These service checks are added last and only add warnings. CanAccept is not changed
            // here.
            rxRefillItem.Warnings.AddRange(_prescribeService.ValidateDuplicateScript(objectContext, rxRefillItem, patientUid));
            rxRefillItem.Warnings.AddRange(_prescribeService.ValidateFinancialCenter(objectContext, rxRefillItem.ServiceSiteUid, rxRefillItem.ProviderUid));
        }
    }
}
