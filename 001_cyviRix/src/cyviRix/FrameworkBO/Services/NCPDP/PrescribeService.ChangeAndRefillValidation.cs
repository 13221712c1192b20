/*
 * Validates pharmacy-initiated NCPDP change and refill requests before a prescriber's response is
 * sent, and collects ePrescribing warnings for refill messages. ValidateChangeRx walks a fixed
 * sequence of checks, recording messages in the item's ValidationErrors and stopping at most
 * failures; the accept path also calls ValidateDRU to check the replacement prescription.
 * ValidateRxRefill gives only a yes or no, and many of its checks apply only when the request came
 * through ePrescribing. Both first call SetAcceptWithChangesRequest, so an "accept with changes"
 * choice may be lowered to a plain accept before anything else is checked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using Neo.Framework;
using AppService.Core.Models.Medication;
using System.Web.Script.Serialization;
using NonEntityObjects = cyviRix.Prm.BusinessObject.NonEntityObjects;

namespace cyviRix.FrameworkBO.Services.NCPDP
{
    public partial class PrescribeService : IPrescribeService
    {

        #region Public Interface

        #region ChangeRx

        /// <summary>
        /// Returns true only when ValidationErrors ends up empty. Callers can read the reasons from
        /// changeRxItem.ValidationErrors afterwards, because the list is replaced on each call.
        /// </summary>
        public bool ValidateChangeRx(ObjectContext objectContext, MessageChangeRxData.ChangeRxItem changeRxItem, Guid patientUid, Guid currentUserGuid)
        {
            // A null item cannot carry error messages, so it just fails.
            if (changeRxItem == null) return false;
            // Runs before the error list is reset, so the accept choice is settled before the
            // checks that depend on it.
            SetAcceptWithChangesRequest(objectContext, changeRxItem, patientUid);
            changeRxItem.ValidationErrors = new List<string>();
            if (changeRxItem.MasterPharmacyUid == Guid.Empty) { changeRxItem.ValidationErrors.Add("Master Pharmacy not selected"); return false; }
            if (changeRxItem.PharmacyClearinghouseUid == Guid.Empty) { changeRxItem.ValidationErrors.Add("Pharmacy Clearinghouse not selected"); return false; }
            if (changeRxItem.ProviderUid == Guid.Empty) { changeRxItem.ValidationErrors.Add("Provider not selected"); return false; }
            if (currentUserGuid == Guid.Empty) { changeRxItem.ValidationErrors.Add("Current user not set"); return false; }
            if (!changeRxItem.AcceptChangeRequest.HasValue) { changeRxItem.ValidationErrors.Add("Accept or Deny response not provided"); return false; }

            // With no pharmacy chosen this stays null. The later pharmacy checks then receive
            // null.
            ListPharmacy pharmacy = changeRxItem.PharmacyUid != Guid.Empty ?
                new ListPharmacyFactory(objectContext).FindObject(changeRxItem.PharmacyUid) : null;

            // Ensure pharmacy has not change (electronic change request does not allow change)
            if (!string.IsNullOrEmpty(changeRxItem.RequestInfo.PharmacyID))
            {
                // When the request names a pharmacy, the chosen pharmacy's master pharmacy ID must
                // match it exactly. A null pharmacy or master pharmacy yields null here, so that
                // case also fails.
                if (changeRxItem.RequestInfo.PharmacyID != pharmacy?.MasterPharmacy?.PharmacyID)
                {
                    changeRxItem.ValidationErrors.Add("Electronic Change Request does not allow pharmacy change");
                    return false;
                }
            }

            // Any response value other than Deny counts as an acceptance and runs the full set of
            // clinical and prescriber checks.
            if (changeRxItem.AcceptChangeRequest.Value != (int)MessageChangeRxData.AcceptChangeRequest.Deny) // accepted
            {
                if (changeRxItem.ServiceSiteUid == Guid.Empty) { changeRxItem.ValidationErrors.Add("Service Site not selected"); return false; }
                // The financial center check is run again below to copy its messages, so the first
                // call only decides whether to fail.
                if (ValidateFinancialCenter(objectContext, changeRxItem.ServiceSiteUid, changeRxItem.ProviderUid).Count > 0)
                {
                    changeRxItem.ValidationErrors.AddRange(ValidateFinancialCenter(objectContext, changeRxItem.ServiceSiteUid, changeRxItem.ProviderUid));
                    return false;
                }
                if (patientUid == Guid.Empty) { changeRxItem.ValidationErrors.Add("Patient not selected"); return false; }
                Patient patient = new PatientFactory(objectContext).FindObject(patientUid);
                if (patient == null) { changeRxItem.ValidationErrors.Add("Patient not found"); return false; }
                if (changeRxItem.PharmacyUid == Guid.Empty) { changeRxItem.ValidationErrors.Add("Pharmacy not selected"); return false; }
                // An empty link means the incoming request was never matched to a stored patient
                // medication, so there is nothing to change.
                if (changeRxItem.RelPatientMedicationUid == Guid.Empty) { changeRxItem.ValidationErrors.Add("Unable to match ChangeRx Request from Pharmacy with Patient's Medication History"); return false; }
                RelPatientMedication relPatientMedication = new RelPatientMedicationFactory(objectContext).FindObject(changeRxItem.RelPatientMedicationUid);
                if (relPatientMedication == null) { changeRxItem.ValidationErrors.Add("Unable to locate Patient's Medication History"); return false; }
                NonEntityObjects.NCPDP.Script.RxMessage<NonEntityObjects.NCPDP.Script.RxChangeRequest> rxMessage = changeRxItem.RxMessageFromChangeRxRequest;
                // The parsed request message is kept because its Body feeds ValidateDRU further
                // down.
                if (rxMessage == null) { changeRxItem.ValidationErrors.Add("Invalid ChangeRx Request"); return false; }
                if (!changeRxItem.medid.HasValue) { changeRxItem.ValidationErrors.Add("Unable to locate dispensable medication for response"); return false; }
                // Only medications prescribed at a visit with a stored SIG can be changed.
                // History-only entries fail here.
                if (relPatientMedication.RelVisitMedicationUid == Guid.Empty || !relPatientMedication.RelVisitMedication.Prescribed || relPatientMedication.MedicationSIGUid == Guid.Empty)
                {
                    changeRxItem.ValidationErrors.Add("ChangeRx not available for hx only medications"); return false;
                }
                if (relPatientMedication.MedicationSIG.IsSampleGiven) { changeRxItem.ValidationErrors.Add("ChangeRx not available for sample given medications"); return false; }
                // Exactly one SIG detail is required. Step regimens have more than one, and a SIG
                // with zero details also fails.
                if (relPatientMedication.MedicationSIG.SIGDetailMedicationSIG.Count != 1) { changeRxItem.ValidationErrors.Add("ChangeRx not available for step medications"); return false; }
                if (relPatientMedication.MedicationSIG.SIGDetailMedicationSIG[0].IsUserDefinedDrug) { changeRxItem.ValidationErrors.Add("ChangeRx not available for user defined medications"); return false; }

                bool controlledDrug = relPatientMedication.MedicationSIG.IsControlledDrug;
                // Patient and pharmacy data problems are collected together, then checked once, so
                // the user sees both kinds in one pass.
                changeRxItem.ValidationErrors.AddRange(ValidatePTT(relPatientMedication.Patient, pharmacy, Guid.Empty, controlledDrug));
                changeRxItem.ValidationErrors.AddRange(ValidatePVD_P2(ePrescribeType.ChangeRx, pharmacy, relPatientMedication.MedicationSIG.IsControlledDrug));
                if (changeRxItem.ValidationErrors.Count > 0) return false;
                // The provider comes from the medication's own context, not from the objectContext
                // argument.
                Provider provider = new ProviderFactory(relPatientMedication.Context).FindObject(changeRxItem.ProviderUid);
                if (provider.Inactive)
                {
                    if (changeRxItem.AcceptChangeRequest != (int)MessageChangeRxData.AcceptChangeRequest.Deny)
                    {
                        changeRxItem.ValidationErrors.Add("Provider is inactive"); return false;
                    }
                }
                // The prescriber's directory entry is resolved for the chosen service site. The
                // supervisor's entry comes from the directory recorded on the SIG.
                ProviderDirectory providerDirectory = ProviderDirectory.GetProviderDirectory(provider, changeRxItem.ServiceSiteUid);
                Provider supervisingProvider = changeRxItem.SupervisingProviderUid != Guid.Empty ? new ProviderFactory(relPatientMedication.Context).FindObject(changeRxItem.SupervisingProviderUid) : null;
                ProviderDirectory supervisingProviderDirectory = new ProviderDirectoryFactory(relPatientMedication.Context).FindObject(relPatientMedication.MedicationSIG.SupervisingProviderDirectoryUid);
                Person person = new PersonFactory(relPatientMedication.Context).FindObject(currentUserGuid);
                ListServiceSite serviceSite = new ListServiceSiteFactory(relPatientMedication.Context).FindObject(changeRxItem.ServiceSiteUid);
                // Prescriber and supervisor messages are added without an immediate return. The
                // final count check at the end of the method still turns them into a failure.
                changeRxItem.ValidationErrors.AddRange(ValidatePVD_PC(
                    ePrescribeType.ChangeRx, providerDirectory, person, pharmacy, controlledDrug, false));
                changeRxItem.ValidationErrors.AddRange(ValidatePVD_SU(
                    supervisingProviderDirectory, supervisingProvider, serviceSite, PracticeSettings.GetPracticeSettings(
                    relPatientMedication.Context, true), pharmacy, controlledDrug));
                // The request type chooses the response shape. Authorization info requests must
                // not carry a replacement prescription, while every other type must carry one.
                if (changeRxItem.PharmacyRequestType == "Prior Authorization")
                {
                    if (!string.IsNullOrEmpty(changeRxItem.VisitPrescription))
                    {
                        changeRxItem.ValidationErrors.Add("Invalid prescription for Prior Authorization Info Request");
                        return false;
                    }
                }
                else if (changeRxItem.PharmacyRequestType == "Prescriber Authorization")
                {
                    if (!string.IsNullOrEmpty(changeRxItem.VisitPrescription))
                    {
                        changeRxItem.ValidationErrors.Add("Invalid prescription for Prescriber Authorization Info Request");
                        return false;
                    }
                    // A prescriber authorization response needs at least one sub-code item. A null
                    // or empty list fails.
                    if (changeRxItem.RxAuthorizations == null || changeRxItem.RxAuthorizations.Count <= 0)
                    {
                        changeRxItem.ValidationErrors.Add("Prescriber Authorization message must have at least one message request sub code");
                        return false;
                    }
                    // Errors from every authorization item are gathered before returning, so all
                    // bad items are reported at once.
                    foreach (var rxAuth in changeRxItem.RxAuthorizations)
                    {
                        var authErrors = rxAuth.ValidateRxAuthorizationItem();
                        if (authErrors != null && authErrors.Count > 0)
                        {
                            foreach (var error in authErrors)
                            {
                                changeRxItem.ValidationErrors.Add(error);
                            }
                        }
                    }
                    if (changeRxItem.ValidationErrors.Count > 0) return false;
                }
                else
                {
                    if (string.IsNullOrEmpty(changeRxItem.VisitPrescription))
                    {
                        changeRxItem.ValidationErrors.Add("Change to prescription not selected");
                        return false;
                    }
                    // Response Rx
                    SigwriterResultsDto newRxData = DeserializeVisitPrescriptionDto(changeRxItem.VisitPrescription);
                    // A missing refill count fails at once. A value of zero is allowed here and is
                    // checked against the drug schedule in ValidateDRU.
                    if (!(newRxData.RefillQuantity.HasValue))
                    {
                        changeRxItem.ValidationErrors.Add("Refill Quantity invalid");
                        return false;
                    }
                    changeRxItem.ValidationErrors.AddRange(ValidateDRU(newRxData, rxMessage.Body, patient));
                    if (changeRxItem.ValidationErrors.Count > 0) return false;
                }
            }
            else // denied.  
            {
                // A denial needs both a coded reason and a free-text comment for the pharmacy.
                if (changeRxItem.eRxMessageDenyReasonUid == Guid.Empty) { changeRxItem.ValidationErrors.Add("Deny reason not selected"); return false; }
                if (string.IsNullOrEmpty(changeRxItem.ResponseComment)) { changeRxItem.ValidationErrors.Add("Comment to pharmacy required on Deny"); return false; }
            }
            return changeRxItem.ValidationErrors.Count == 0;
        }

        /// <summary>
        /// Checks the replacement prescription against ePrescribing limits. A null dto, instruction
        /// or drug returns a single message at once. Otherwise every rule is checked and all
        /// failures are returned together, so an empty list means it passed.
        /// </summary>
        List<string> ValidateDRU(SigwriterResultsDto dto, NonEntityObjects.NCPDP.Script.RxChangeRequest rxChangeRequest, Patient patient)
        {
            if (dto == null) return new List<string> { "SIG is not valid" };
            if (dto.Instruction == null) return new List<string> { "SIG Detail is not valid" };
            if (dto.Drug == null) return new List<string> { "SIG Detail is not valid" };
            List<string> errorList = new List<string>();
            // A missing DEA class code means the drug cannot be classified, so it is rejected.
            if (string.IsNullOrEmpty(dto.Drug.FederalDeaClassCode)) errorList.Add("Unknown drug class CANNOT be ePrescribed");
            // An NDC is demanded only when the drug type text contains the given phrase.
            if (string.IsNullOrEmpty(dto.Drug.Ndc) && dto.Drug.DrugTypeDescription != null && dto.Drug.DrugTypeDescription.Contains("NDC Required for non-supply Rx")) errorList.Add("NDC Required for non-supply ePrescribe");
            // A MedId of zero or less marks a drug that was not picked from the drug list.
            if (dto.Drug.MedId <= 0) errorList.Add("User defined drug CANNOT be ePrescribed");
            if (string.IsNullOrEmpty(dto.Drug.Description)) errorList.Add("Medication can not be ePrescribed because drug name is not valid");
            else if (dto.Drug.Description.Length > 105) errorList.Add("Medication can not be ePrescribed because drug name is too long");
            // The quantity must be present and pass the numeric test. An empty string fails before
            // the test runs.
            if (string.IsNullOrEmpty(dto.Instruction.TotalQuantity)
                || !RelVisitMedication.isQuantityNumeric(dto.Instruction.TotalQuantity, false))
            {
                errorList.Add("Prescription quantity not valid for ePrescribing");
            }
            // Whitespace runs are compacted before measuring, so extra spaces do not count toward
            // the 210 limit.
            if (dto.Instruction.PharmacyInstructions != null &&
                SIGDetail.CompactWhitespaces(dto.Instruction.PharmacyInstructions).Length > 210)
                errorList.Add("Prescription CANNOT be ePrescribed because the comment is too long");
            // The directions text is rebuilt from the dto. This is the text whose length is
            // checked against the limit.
            string direction = CalculateDirections(dto);
            if (string.IsNullOrEmpty(direction)) errorList.Add("Medication CANNOT be ePrescribed because drug direction is empty");
            else
            {
                int directionLength = direction.Length;
                // The limit depends on the pharmacy: Id is used when set, else PharmacyId, and
                // null when there is no pharmacy. The same lookup is repeated to put the limit
                // into the message.
                if (directionLength > SigDirectionsMax(patient.Context, dto.Pharmacy?.Id ?? dto.Pharmacy?.PharmacyId))
                    errorList.Add(string.Format("Medication CANNOT be ePrescribed because drug direction is too long (maximum length allowed for ePrescribing is {0} characters)", SigDirectionsMax(patient.Context, dto.Pharmacy?.Id ?? dto.Pharmacy?.PharmacyId)));
            }
            if (!string.IsNullOrEmpty(dto.AuthorCode)
                && dto.AuthorCode.Length > 35) errorList.Add("Prescription CANNOT be ePrescribed because the authorization code is too long (maximum length allowed for ePrescribing is 35 characters)");
            // Dispense as written without brand medically necessary is rejected only for patients
            // identified as Medicaid.
            if (dto.DispenseAsWritten && !dto.BrandMedicallyNecessary && IsMedicaidPatient(patient)) errorList.Add("Dispense As Written requires Brand Medically Necessary for Medicaid patients");
            //-------------EPCS
            (bool isControlledDrug, string eprescribeScheduleId) = IsControlledDrug(dto, null, rxChangeRequest.Patient, patient);
            // Controlled prescriptions must carry a start date, whatever their schedule.
            if (isControlledDrug && !dto.Instruction.StartDate.HasValue)
            {
                errorList.Add("Medication Start Date required for EPCS");
            }
            // Schedule strings other than "1" to "5" add no refill rule. A null refill count fails
            // for schedules 2 to 5. Example: schedule "3" with RefillQuantity 5 passes, and 6
            // fails.
            switch (eprescribeScheduleId)
            {
                case "1":
                    errorList.Add("Schedule I drugs can not be ePrescribed");
                    break;
                case "2":
                    // Schedule II allows only zero refills, so any positive count fails.
                    if (dto.RefillQuantity > 0 || dto.RefillQuantity == null)
                    {
                        errorList.Add("Refills not allowed on Schedule II drugs"); break;
                    }
                    break;
                case "3":
                    if (dto.RefillQuantity > 5 || dto.RefillQuantity == null)
                    {
                        errorList.Add("Maximum refills of 5 exceeded for Schedule III drug (6 total dispenses)"); break;
                    }
                    break;
                case "4":
                    if (dto.RefillQuantity > 5 || dto.RefillQuantity == null)
                    {
                        errorList.Add("Maximum refills of 5 exceeded for Schedule IV drug (6 total dispenses)"); break;
                    }
                    break;
                case "5":
                    if (dto.RefillQuantity > 5 || dto.RefillQuantity == null)
                    {
                        errorList.Add("Maximum refills of 5 exceeded for Schedule V drug (6 total dispenses)"); break;
                    }
                    break;
            }
            return errorList;

        }

        public bool CanAccept(ObjectContext objectContext, MessageChangeRxData.ChangeRxItem changeRxItem, Guid patientUid)
        {
            // Acceptance is possible only when the reason text is exactly empty. Any non-empty
            // reason, and also a null one, gives false.
            return ReasonAcceptNotAvailable(objectContext, changeRxItem, patientUid) == string.Empty;
        }

        #endregion ChangeRx

        /// <summary>
        /// Lowers "accept with changes" to a plain accept when no alternative index was chosen or
        /// acceptance is not available. Any other response value is left as it is.
        /// </summary>
        public void SetAcceptWithChangesRequest(ObjectContext objectContext, MessageRxRefillData.RxRefillItem rxRefillItem, Guid patientUid)
        {
            if (rxRefillItem.AcceptRefillRequest == (int)MessageRxRefillData.AcceptRefillRequest.AcceptWithChanges)
            {
                if (!rxRefillItem.AcceptRefillRequestIndex.HasValue)
                {
                    rxRefillItem.AcceptRefillRequest = (int)MessageRxRefillData.AcceptRefillRequest.Accept;
                }
                else
                {
                    if (!CanAccept(objectContext, rxRefillItem, patientUid))
                    {
                        rxRefillItem.AcceptRefillRequest = (int)MessageRxRefillData.AcceptRefillRequest.Accept;
                    }
                }
            }
        }
        /// <summary>
        /// Once one item fails, the &amp;&amp; stops later calls, so the remaining items are
        /// neither validated nor adjusted by SetAcceptWithChangesRequest.
        /// </summary>
        public bool ValidateRxRefill(Message_Rx_Refill_Request msg, Guid patientUid, Guid currentUserGuid)
        {
            bool ret = true;
            foreach (MessageRxRefillData.RxRefillItem item in msg.MessageDataXML.RxRefillItems)
            {
                ret = ret && ValidateRxRefill(msg.Context, item, patientUid, currentUserGuid);
            }
            return ret;
        }
        /// <summary>
        /// Gives only a result, with no messages. The controlled flag means the request arrived
        /// through ePrescribing. Checks joined with it are skipped for other sources.
        /// </summary>
        public bool ValidateRxRefill(Neo.Core.ObjectContext objectContext, MessageRxRefillData.RxRefillItem rxRefillItem, Guid patientUid, Guid currentUserGuid)
        {
            // Worked out with ?. before the null check, so a null item reaches the return false
            // below instead of throwing.
            bool controlled = rxRefillItem?.RefillRequestSource == MessageRxRefillData.RequestSource.ePrescribing;
            if (rxRefillItem == null) return false;
            SetAcceptWithChangesRequest(objectContext, rxRefillItem, patientUid);
            // The single & evaluates both sides, but both are plain bools, so the result matches
            // &&.
            if (rxRefillItem.MasterPharmacyUid == Guid.Empty & controlled) return false;
            if (rxRefillItem.PharmacyClearinghouseUid == Guid.Empty & controlled) return false;
            if (rxRefillItem.FowardNoteApprovalToSupervisor && rxRefillItem.SupervisingProviderUid == Guid.Empty) return false;
            if (rxRefillItem.ProviderUid == Guid.Empty) return false;
            Provider provider = new ProviderFactory(objectContext).FindObject(rxRefillItem.ProviderUid);
            // An inactive provider may only deny. Any other response, including an unset one,
            // fails.
            if (provider.Inactive)
            {
                if (rxRefillItem.AcceptRefillRequest != (int)MessageRxRefillData.AcceptRefillRequest.Deny) return false;
            }
            if (currentUserGuid == Guid.Empty) return false;
            if (!rxRefillItem.AcceptRefillRequest.HasValue) return false;
            // As with change requests, every value other than Deny is treated as an acceptance.
            if (rxRefillItem.AcceptRefillRequest != (int)MessageRxRefillData.AcceptRefillRequest.Deny) // accepted
            {
                if (rxRefillItem.ServiceSiteUid == Guid.Empty) return false;
                if (ValidateFinancialCenter(objectContext, rxRefillItem.ServiceSiteUid, rxRefillItem.ProviderUid).Count > 0) return false;
                if (patientUid == Guid.Empty) return false;
                Patient patient = new PatientFactory(objectContext).FindObject(patientUid);
                if (patient == null) return false;
                if (rxRefillItem.PharmacyUid == Guid.Empty & controlled) return false;
                RelPatientMedication relPatientMedication = rxRefillItem.RelPatientMedicationUid != Guid.Empty ?
                    new RelPatientMedicationFactory(objectContext).FindObject(rxRefillItem.RelPatientMedicationUid) : null;
                // A medication link is optional, but if one is given it must resolve.
                if (rxRefillItem.RelPatientMedicationUid != Guid.Empty
                    && relPatientMedication == null) return false;
                // ePrescribing requests use the message received from the pharmacy. Other sources
                // build one from the patient's SIG.
                NonEntityObjects.NCPDP.Script.RxMessage<NonEntityObjects.NCPDP.Script.RxRenewalRequest> rxMessage =
                    controlled ? rxRefillItem.RxMessageFromRxRefillRequest : rxRefillItem.RxMessageForSig(patient);
                if (rxMessage == null) return false;
                if (string.IsNullOrEmpty(rxRefillItem.VisitPrescription)) return false;
                SigwriterResultsDto newRxData = DeserializeVisitPrescriptionDto(rxRefillItem.VisitPrescription);
                // The refill count must be present. Its size is not checked on this path.
                if (!(newRxData.RefillQuantity.HasValue)) return false;

                ListPharmacy pharmacy = rxRefillItem.PharmacyUid != Guid.Empty ?
                    new ListPharmacyFactory(objectContext).FindObject(rxRefillItem.PharmacyUid) : null;
                // check if controlled
                bool isControlledDrug = newRxData.Drug.FederalDeaClassCode != "0";
                // The stored SIG's controlled flag is trusted only when its MedId matches the drug
                // in the new prescription.
                if ((relPatientMedication != null) && relPatientMedication.MedicationSIGUid != Guid.Empty)
                {
                    if (relPatientMedication.MedicationSIG.FDB_MEDID == newRxData.Drug.MedId)
                        isControlledDrug = relPatientMedication.MedicationSIG.IsControlledDrug; // use SIG to determine controlled
                }
                if (controlled)
                {
                    // Only the presence of messages matters here. Their text is thrown away.
                    bool patientMissingData = ValidatePTT(patient, pharmacy, Guid.Empty, isControlledDrug).Count > 0;
                    bool pharmacyMissingData = ValidatePVD_P2(ePrescribeType.RefillRx, pharmacy, isControlledDrug).Count > 0;
                    if (controlled && (patientMissingData || pharmacyMissingData))
                        return false;
                    Provider prescribingProvider = new ProviderFactory(objectContext).FindObject(rxRefillItem.ProviderUid);
                    ProviderDirectory prescribingProviderDirectory = ProviderDirectory.GetProviderDirectory(prescribingProvider, rxRefillItem.ServiceSiteUid);
                    // Prescriber and supervisor checks run only when the prescriber has an active
                    // directory entry at the service site. Without one, these checks are skipped.
                    if (prescribingProviderDirectory != null && !prescribingProviderDirectory.Inactive)
                    {
                        Person person = new PersonFactory(objectContext).FindObject(currentUserGuid);
                        bool prescribingMissingData = ValidatePVD_PC(
                            ePrescribeType.RefillRx, prescribingProviderDirectory, person, pharmacy, isControlledDrug, false).Count > 0;
                        Provider supervisingProvider = rxRefillItem.SupervisingProviderUid != Guid.Empty ? new ProviderFactory(objectContext).FindObject(rxRefillItem.SupervisingProviderUid) : null;
                        // The supervisor's directory is found through the supervising provider at
                        // the same service site, not through the SIG as in ValidateChangeRx.
                        ProviderDirectory supervisingProviderDirectory = supervisingProvider != null ? ProviderDirectory.GetProviderDirectory(supervisingProvider, rxRefillItem.ServiceSiteUid) : null;
                        ListServiceSite serviceSite = new ListServiceSiteFactory(objectContext).FindObject(rxRefillItem.ServiceSiteUid);
                        bool superviseMissingData = ValidatePVD_SU(supervisingProviderDirectory, supervisingProvider, serviceSite, PracticeSettings.GetPracticeSettings(objectContext, true), pharmacy, isControlledDrug).Count > 0;
                        if (controlled && (prescribingMissingData || superviseMissingData))
                            return false;
                    }
                }
            }
            else // denied
            {
                // Denials from non-ePrescribing sources need neither a reason nor a comment.
                if (rxRefillItem.eRxMessageDenyReasonUid == Guid.Empty & controlled) return false;
                if (string.IsNullOrEmpty(rxRefillItem.ResponseComment) & controlled) return false;
            }
            return true;
        }

        /// <summary>
        /// Unlike ValidateRxRefill, this visits every refill item and adds all of their warnings in
        /// item order.
        /// </summary>
        public List<string> EPrescribeWarnings(Message_Rx_Refill_Request msg, Guid patientUid, Guid currentUserGuid, bool includeInformationalWarnings = false)
        {
            List<string> warnings = new List<string>();
            foreach (MessageRxRefillData.RxRefillItem rxRefillItem in msg.MessageDataXML.RxRefillItems)
            {
                warnings.AddRange(
                    EPrescribeWarnings(msg.Context, rxRefillItem, patientUid, currentUserGuid, includeInformationalWarnings));
            }
            return warnings;
        }

        #endregion Public Interface
    }
}
