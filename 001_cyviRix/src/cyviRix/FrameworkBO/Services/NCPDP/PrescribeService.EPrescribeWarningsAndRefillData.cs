/*
 * Checks a pharmacy refill request item before a reply is sent, and finds that item again from
 * stored transmission records. EPrescribeWarnings runs checks in a fixed order and returns early
 * on blocking problems. Electronic requests stop at more points than other requests, and an accept
 * reply is checked far more closely than a Deny. ValidateDRU checks the prescription's drug and
 * instruction data against length, quantity and schedule limits. The GetMessageRxRefillData and
 * GetRxRefillItem overloads resolve TransmissionData to TransmissionOutbound through RequestId,
 * then to Message through ForeignObjectUid, then to the parsed refill data, and select an item by
 * the index stored in TransmissionControlXML.
 */
using AppService.Core.Models.Medication;
using cyviRix.Framework.Xml;
using cyviRix.Prm.BusinessObject;
using static cyviRix.Prm.BusinessObject.MessageRxRefillData;
using cyviRix.Prm.BusinessObject.NonEntityObjects.NCPDP.Script;
using Neo;
using Neo.Core;
using Neo.Core.Qualifiers;
using Neo.Framework;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace cyviRix.FrameworkBO.Services.NCPDP
{
  /// <summary>
  /// Intent: To provide a simple façade pattern interface between Prescribing and things like Message Processors
  /// </summary>
  public partial class PrescribeService : IPrescribeService
  {
    /// <summary>
    /// Returns a set of warnings from the data in the RxRefillItem.
    /// </summary>
    /// <param name="objectContext">Database connection</param>
    /// <param name="rxRefillItem">Current RxRefill data</param>
    /// <param name="patientUid">Selected patient</param>
    /// <param name="currentUserGuid">Logged in user</param>
    /// <param name="includeInformationalWarnings">Controls inclusion of any Schedule 2 warnings for taking too long to print, sign, or fax.</param>
    /// <returns>
    /// List of warnings.
    /// </returns>
    public List<string> EPrescribeWarnings(ObjectContext objectContext, RxRefillItem rxRefillItem, Guid patientUid, Guid currentUserGuid, bool includeInformationalWarnings = false)
    {
      // A null item gives an empty list, which callers cannot tell apart from an item that has no
      // warnings.
      if (rxRefillItem == null)
      {
        return new List<string>();
      }

      // This flag decides whether a missing master pharmacy, clearinghouse or pharmacy ends the
      // checks (electronic) or is only recorded while checking goes on (any other source).
      bool isElectronic = rxRefillItem.RefillRequestSource == RequestSource.Electronic;

      List<string> ret = new List<string>();

      // Runs before any check, so it is called for every non-null item, including items that go on
      // to fail validation.
      this.SetAcceptWithChangesRequest(objectContext, rxRefillItem, patientUid);

      // For a non-electronic item both this warning and the clearinghouse warning can be
      // collected, because neither returns early.
      if (rxRefillItem.MasterPharmacyUid == Guid.Empty)
      {
        ret.Add("Master Pharmacy not selected");
        if (isElectronic) { return ret; }
      }

      if (rxRefillItem.PharmacyClearinghouseUid == Guid.Empty)
      {
        ret.Add("Pharmacy Clearinghouse not selected");
        if (isElectronic) { return ret; }
      }

      // A missing supervisor never stops the checks; the warning is recorded and validation
      // continues.
      if (rxRefillItem.FowardNoteApprovalToSupervisor && rxRefillItem.SupervisingProviderUid == Guid.Empty)
      {
        ret.Add("Supervisor selection is required");
      }

      // selectedPharmacy stays null when no pharmacy Uid is set, and that null value is passed on
      // to the PTT, PVD_P2, PVD_PC and PVD_SU validators.
      ListPharmacy selectedPharmacy = (rxRefillItem.PharmacyUid != Guid.Empty) ? new ListPharmacyFactory(objectContext).FindObject(rxRefillItem.PharmacyUid) : null;
      // The null-conditional chain makes a missing pharmacy or master pharmacy compare as null, so
      // it counts as a change. Example: the request carries PharmacyID "X" and no pharmacy is
      // selected, so null != "X", the warning is added and checking ends.
      if (isElectronic && !string.IsNullOrEmpty(rxRefillItem.RequestInfo.PharmacyID))
      {
        if (rxRefillItem.RequestInfo.PharmacyID != selectedPharmacy?.MasterPharmacy?.PharmacyID)
        {
          ret.Add("Electronic Refill Request does not allow pharmacy change");
          return ret;
        }
      }

      if (rxRefillItem.ProviderUid == Guid.Empty)
      {
        ret.Add("Provider not selected");
        return ret;
      }

      Provider selectedProvider = new ProviderFactory(objectContext).FindObject(rxRefillItem.ProviderUid);
      // An inactive provider blocks every reply except Deny, so a Deny can still be sent on behalf
      // of an inactive provider.
      if (selectedProvider.Inactive && rxRefillItem.AcceptRefillRequest != (int)MessageRxRefillData.AcceptRefillRequest.Deny)
      {
        ret.Add("Provider is inactive");
        return ret;
      }

      if (currentUserGuid == Guid.Empty)
      {
        ret.Add("Current user not set");
        return ret;
      }

      // Validation cannot continue without a choice, because the next step takes a different
      // branch for Deny than for any other value.
      if (!rxRefillItem.AcceptRefillRequest.HasValue)
      {
        ret.Add("Accept or Deny response not provided");
        return ret;
      }
      // Any value other than Deny, such as an accept, runs the full prescription checks. Deny only
      // needs a reason and a comment.
      if (rxRefillItem.AcceptRefillRequest.Value != (int)MessageRxRefillData.AcceptRefillRequest.Deny)
      {
        if (rxRefillItem.ServiceSiteUid == Guid.Empty)
        {
          ret.Add("Service Site not selected");
          return ret;
        }

        // The financial center messages are copied into the result as they are, and they end
        // validation for both electronic and other requests.
        if (this.ValidateFinancialCenter(objectContext, rxRefillItem.ServiceSiteUid, rxRefillItem.ProviderUid).Count > 0)
        {
          ret.AddRange(this.ValidateFinancialCenter(objectContext, rxRefillItem.ServiceSiteUid, rxRefillItem.ProviderUid));
          return ret;
        }

        if (patientUid == Guid.Empty)
        {
          ret.Add("Patient not selected");
          return ret;
        }

        Patient patient = new PatientFactory(objectContext).FindObject(patientUid);
        if (patient == null)
        {
          ret.Add("Patient not found");
          return ret;
        }

        // A missing pharmacy ends validation only for electronic requests; other requests continue
        // and are validated with a null pharmacy.
        if (rxRefillItem.PharmacyUid == Guid.Empty)
        {
          ret.Add("Pharmacy not selected");
          if (isElectronic) { return ret; }
        }

        // The history record is looked up only when its Uid is set. A Uid that is set but matches
        // no record is an error rather than being treated as having no history.
        RelPatientMedication matchingMedication = (rxRefillItem.RelPatientMedicationUid != Guid.Empty)
          ? new RelPatientMedicationFactory(objectContext).FindObject(rxRefillItem.RelPatientMedicationUid)
          : null;
        if (rxRefillItem.RelPatientMedicationUid != Guid.Empty && matchingMedication == null)
        {
          ret.Add("Unable to locate Patient's Medication History");
          return ret;
        }

        RxMessage<RxRenewalRequest> message;
        // Electronic requests use the message built from the incoming request, while other
        // requests build a message for the patient. Its Body is later given to ValidateDRU.
        if (isElectronic)
        {
          message = rxRefillItem.RxMessageFromRxRefillRequest;
        }
        else
        {
          message = rxRefillItem.RxMessageForSig(patient);
        }

        if (message == null)
        {
          ret.Add("Invalid RxRefill Request");
          return ret;
        }

        // A missing medid adds a warning only for electronic requests and does not stop the
        // checks.
        if (rxRefillItem.medid == null && isElectronic) { ret.Add("Unable to locate dispensable medication for response"); }

        if (string.IsNullOrEmpty(rxRefillItem.VisitPrescription))
        {
          ret.Add("Refill prescription not selected");
          return ret;
        }

        // If the stored prescription does not deserialize to a dto with a drug, ValidateDRU
        // supplies the reason: "SIG is not valid" for a null dto and "SIG Detail is not valid" for
        // a missing instruction or drug.
        AppService.Core.Models.Medication.SigwriterResultsDto visitPrescriptionDto = DeserializeVisitPrescriptionDto(rxRefillItem.VisitPrescription);
        if (visitPrescriptionDto?.Drug == null)
        {
          ret.AddRange(this.ValidateDRU(visitPrescriptionDto, message.Body, patient));
          return ret;
        }

        if (visitPrescriptionDto.RefillQuantity == null)
        { 
          ret.Add("Refill Quantity not entered");
          return ret;
        }

        // Any class code other than "0" counts as controlled, including null or empty. Example:
        // "0" gives false and "2" gives true. The stored SIG flag then replaces this value when
        // the history medication has a SIG for the same MedId.
        bool isControlledSubstance = visitPrescriptionDto.Drug.FederalDeaClassCode != "0";

        if (matchingMedication != null
          && matchingMedication.MedicationSIGUid != Guid.Empty
          && matchingMedication.MedicationSIG.FDB_MEDID == visitPrescriptionDto.Drug.MedId)
        {
          isControlledSubstance = matchingMedication.MedicationSIG.IsControlledDrug;
        }

        // The flags record whether either validator reported anything. For electronic requests
        // either flag stops validation before the provider and supervisor checks.
        bool hasNotPTT = this.ValidatePTT(patient, selectedPharmacy, Guid.Empty, isControlledSubstance).Count > 0;
        bool hasNotPVD_P2 = this.ValidatePVD_P2(ePrescribeType.RefillRx, selectedPharmacy, isControlledSubstance).Count > 0;
        ret.AddRange(this.ValidatePTT(patient, selectedPharmacy, Guid.Empty, isControlledSubstance));
        ret.AddRange(this.ValidatePVD_P2(ePrescribeType.RefillRx, selectedPharmacy, isControlledSubstance));
        if (isElectronic && (hasNotPTT || hasNotPVD_P2))
        {
          return ret;
        }

        Provider provider = new ProviderFactory(objectContext).FindObject(rxRefillItem.ProviderUid);
        ProviderDirectory providerDirectory = ProviderDirectory.GetProviderDirectory(provider, rxRefillItem.ServiceSiteUid);
        Person currentUser = new PersonFactory(objectContext).FindObject(currentUserGuid);
        // The flag call passes false as its last argument, while the messages are collected using
        // includeInformationalWarnings. The stop decision for electronic requests therefore does
        // not depend on that caller option.
        bool hasNotPVD_PC = this.ValidatePVD_PC(ePrescribeType.RefillRx, providerDirectory, currentUser, selectedPharmacy, isControlledSubstance, false).Count > 0;
        ret.AddRange(this.ValidatePVD_PC(ePrescribeType.RefillRx, providerDirectory, currentUser, selectedPharmacy, isControlledSubstance, includeInformationalWarnings));

        // The supervisor and its directory are looked up only when a supervising provider Uid is
        // set; otherwise nulls are passed to ValidatePVD_SU.
        Provider altApprover = (rxRefillItem.SupervisingProviderUid != Guid.Empty) ? new ProviderFactory(objectContext).FindObject(rxRefillItem.SupervisingProviderUid) : null;
        ProviderDirectory providerDirectoryAltApprover = (altApprover != null) ? ProviderDirectory.GetProviderDirectory(altApprover, rxRefillItem.ServiceSiteUid) : null;
        ListServiceSite serviceSite = new ListServiceSiteFactory(objectContext).FindObject(rxRefillItem.ServiceSiteUid);
        bool hasNotPVD_SU = this.ValidatePVD_SU(
          providerDirectoryAltApprover,
          altApprover,
          serviceSite,
          PracticeSettings.GetPracticeSettings(objectContext, true),
          selectedPharmacy,
          isControlledSubstance).Count > 0;
        ret.AddRange(this.ValidatePVD_SU(
          providerDirectoryAltApprover,
          altApprover,
          serviceSite,
          PracticeSettings.GetPracticeSettings(objectContext, true),
          selectedPharmacy,
          isControlledSubstance));
        if (isElectronic && (hasNotPVD_PC || hasNotPVD_SU))
        {
          return ret;
        }

        // The DRU checks run last, and only when no earlier step returned.
        ret.AddRange(this.ValidateDRU(visitPrescriptionDto, message.Body, patient));
      }
      else
      {
        // A Deny needs both a reason and a comment to the pharmacy; the first one missing is the
        // only warning returned.
        if (rxRefillItem.eRxMessageDenyReasonUid == Guid.Empty)
        {
          ret.Add("Deny reason not selected");
          return ret;
        }

        if (string.IsNullOrEmpty(rxRefillItem.ResponseComment))
        {
          ret.Add("Comment to pharmacy required on Deny");
          return ret;
        }
      }

      return ret;
    }

    /// <summary>
    /// Validated data against DRU rules
    /// </summary>
    /// <param name="dto">Prescription data to validate</param>
    /// <param name="rxRefillRequest">Renewal request from the pharmacy</param>
    /// <param name="patient">Selected patient</param>
    /// <returns>List of validation messages.</returns>
    private List<string> ValidateDRU(SigwriterResultsDto dto, RxRenewalRequest rxRefillRequest, Patient patient)
    {
      // These guards each return a single message at once, so the later checks can read
      // Instruction and Drug without further null tests.
      if (dto == null)
        return new List<string> { "SIG is not valid" };

      if (dto.Instruction == null)
        return new List<string> { "SIG Detail is not valid" };

      if (dto.Drug == null)
        return new List<string> { "SIG Detail is not valid" };

      List<string> ret = new List<string>();

      if (string.IsNullOrEmpty(dto.Drug.FederalDeaClassCode))
      {
        ret.Add("Unknown drug class CANNOT be ePrescribed");
      }

      // The NDC rule applies only when the drug type text contains this exact phrase, compared
      // case-sensitively.
      if (string.IsNullOrEmpty(dto.Drug.Ndc) 
          && dto.Drug.DrugTypeDescription != null
          && dto.Drug.DrugTypeDescription.Contains("NDC Required for non-supply Rx"))
      {
        ret.Add("NDC Required for non-supply ePrescribe");
      }

      // A MedId of zero or below is reported as a user-defined drug.
      if (dto.Drug.MedId <= 0)
      {
        ret.Add("User defined drug CANNOT be ePrescribed");
      }

      if (string.IsNullOrEmpty(dto.Drug.Description))
      {
        ret.Add("Medication can not be ePrescribed because drug name is not valid");
      }
      else if (dto.Drug.Description.Length > 105)
      {
        ret.Add("Medication can not be ePrescribed because drug name is too long");
      }

      // Quantities that are empty or that RelVisitMedication.isQuantityNumeric rejects (called
      // with false) are reported.
      if (string.IsNullOrEmpty(dto.Instruction.TotalQuantity) || !RelVisitMedication.isQuantityNumeric(dto.Instruction.TotalQuantity, false))
      {
        ret.Add("Prescription quantity not valid for ePrescribing");
      }

      // The length is measured after SIGDetail.CompactWhitespaces, so the 210 limit applies to the
      // compacted text and not to the raw instructions.
      if (dto.Instruction.PharmacyInstructions != null
        && SIGDetail.CompactWhitespaces(dto.Instruction.PharmacyInstructions).Length > 210)
      {
        ret.Add("Prescription CANNOT be ePrescribed because the comment is too long");
      }

      // The directions text is built from the dto. Its limit comes from SigDirectionsMax for the
      // pharmacy Id, or PharmacyId when Id is null. With no pharmacy both are null.
      // patient.Context is read, so patient must not be null.
      string directions = this.CalculateDirections(dto);
      if (string.IsNullOrEmpty(directions))
      {
        ret.Add("Medication CANNOT be ePrescribed because drug direction is empty");
      }
      else
      {
        int directionLength = directions.Length;
        if (directionLength > this.SigDirectionsMax(patient.Context, dto.Pharmacy?.Id ?? dto.Pharmacy?.PharmacyId))
        {
          ret.Add(string.Format(
              "Medication CANNOT be ePrescribed because drug direction is too long (maximum length allowed for ePrescribing is {0} characters)",
              this.SigDirectionsMax(patient.Context, dto.Pharmacy?.Id ?? dto.Pharmacy?.PharmacyId)));
        }
      }

      // An empty or null author code passes; otherwise it may be at most 35 characters.
      if (!string.IsNullOrEmpty(dto.AuthorCode) && dto.AuthorCode.Length > 35)
      {
        ret.Add("Prescription CANNOT be ePrescribed because the authorization code is too long (maximum length allowed for ePrescribing is 35 characters)");
      }

      if (dto.DispenseAsWritten && !dto.BrandMedicallyNecessary && this.IsMedicaidPatient(patient))
      {
        ret.Add("Dispense As Written requires Brand Medically Necessary for Medicaid patients");
      }

      // Both the patient from the pharmacy's request and the local patient are passed, so
      // rxRefillRequest must not be null here. The result gives a controlled flag and a schedule
      // string.
      var (isControlledDrug, daSchedule) = this.IsControlledDrug(dto, null, rxRefillRequest.Patient, patient);


      if (isControlledDrug && !dto.Instruction.StartDate.HasValue)
      {
        ret.Add("Medication Start Date required for EPCS");
      }

      // The schedule is compared as text "1" to "5", and any other value adds nothing. Example:
      // schedule "3" with 6 refills is over 5 and is reported, while 5 passes. For "2" any refill
      // above 0 is reported.
      switch (daSchedule)
      {
        case "1":
          ret.Add("Schedule I drugs can not be ePrescribed");
          break;
        case "2":
          // Schedule II
          if (dto.RefillQuantity is not null)
          {
            if ((int?) dto.RefillQuantity > 0) { ret.Add("Refills not allowed on Schedule II drugs"); }
          }                   
          break;
        case "3":
          // Schedule III
          if (dto.RefillQuantity is not null) 
          {
            if (dto.RefillQuantity > 5) { ret.Add("Maximum refills of 5 exceeded for Schedule III drug (6 total dispenses)"); }
          }
          break;
        case "4":
          // Schedule IV
          if (dto.RefillQuantity is not null)
          {
            if (dto.RefillQuantity > 5) { ret.Add("Maximum refills of 5 exceeded for Schedule IV drug (6 total dispenses)"); }
          }
          break;
        case "5":
          // Schedule V
          if (dto.RefillQuantity is not null)
          {
            if (dto.RefillQuantity > 5) { ret.Add("Maximum refills of 5 exceeded for Schedule V drug (6 total dispenses)"); }
          }
          break;
        default:
          break;
      }

      return ret;
    }

    /// <summary>
    /// Selects the history entry with the latest ActiveDate that has SIG details, is not deleted,
    /// has a positive MEDID (optionally only entries from a visit) and has a compatible NDC.
    /// isObsolete describes the NDC of the chosen entry.
    /// </summary>
    private RelPatientMedication automapMedicationNDCDetail(
      IEntityObjectList<RelPatientMedication> historyList,
      IEntityObjectList<ViewFindNDC> ndcList,
      bool limitToVisitItems,
      out bool isObsolete)
    {
      isObsolete = false;
      RelPatientMedication ret = null;
      // Starting from NeoDate.Null lets the first qualifying entry win the date comparison.
      // Because the comparison is strict, entries with equal dates keep the one found first.
      NeoDate turning = NeoDate.Null;

      foreach (RelPatientMedication history in historyList)
      {
        if (history != null
          && history.MedicationSIG != null
          && history.MedicationSIG.SIGDetailMedicationSIG != null
          && history.MedicationSIG.SIGDetailMedicationSIG.Count > 0
          && !history.IsDeleted
          && history.MedicationSIG.FDB_MEDID > 0)
        {
          bool isFromVisit = history.RelVisitMedicationUid != Guid.Empty;
          if (isFromVisit || !limitToVisitItems)
          {
            if (turning < history.ActiveDate)
            {
              bool isBrand = history.MedicationSIG.DispenseAsWritten;
              foreach (ViewFindNDC ndc in ndcList)
              {
                if (ndc.medid == history.MedicationSIG.FDB_MEDID
                  || ndc.alt_medid == history.MedicationSIG.FDB_MEDID)
                {
                  // The test is equivalent to "the NDC is DAW, or neither the NDC nor the history
                  // entry is DAW". Example: a brand (DAW) history entry with a non-DAW NDC is
                  // skipped.
                  if (ndc.DispenseAsWritten || !(ndc.DispenseAsWritten || isBrand))
                  {
                    // An NDC counts as obsolete when its status code is anything other than "0" or
                    // when any obsolete date is present.
                    isObsolete = ndc.StatusCode != "0" || !string.IsNullOrEmpty(ndc.ObsoleteDate);
                    turning = history.ActiveDate;
                    ret = history;
                    break;
                  }
                }
              }
            }
          }
        }
      }

      return ret;
    }

    /// <summary>
    /// Determines whether the current NDC selected for a visit medication matches the allowable NDC list for the MedID;
    /// The client wants to alert if NDC not found, if ndcRequested is blank it will return false.
    /// </summary>
    /// <param name="vistMedicationToFill">Target visit medication</param>
    /// <param name="ndcRequested">NDC to test</param>
    public Boolean DoesRequestedMedicationMatchFilledMedicationCheckNdc(RelVisitMedication vistMedicationToFill, string ndcRequested)
    {
      bool mismatch = false;

      bool hasMatchingNdc = false;
      bool isNotDAW = false;
      // An empty or null NDC skips every check, so the method returns false.
      if (!string.IsNullOrEmpty(ndcRequested))
      {
        ViewFindNDCFactory fact = new ViewFindNDCFactory(vistMedicationToFill.Context);
        // The NDC rows come from the "LoadViewFindNDC" query with the requested NDC bound to @ndc.
        IEntityObjectList<ViewFindNDC> dispensableMedication = fact.FetchEntityList("LoadViewFindNDC", "@ndc", ndcRequested);
        // Without SIG details nothing is compared, and the result is false.
        if (vistMedicationToFill.MedicationSIG != null && vistMedicationToFill.MedicationSIG.SIGDetailMedicationSIG != null && vistMedicationToFill.MedicationSIG.SIGDetailMedicationSIG.Count > 0)
        {
          bool isBrand = vistMedicationToFill.MedicationSIG.DispenseAsWritten;
          foreach (ViewFindNDC sigNDC in dispensableMedication)
          {
            if (sigNDC.medid == vistMedicationToFill.MedicationSIG.FDB_MEDID || sigNDC.alt_medid == vistMedicationToFill.MedicationSIG.FDB_MEDID)
            {
              // The same DAW compatibility rule as automapMedicationNDCDetail: a brand SIG matches
              // only DAW NDC rows.
              if (sigNDC.DispenseAsWritten || (!sigNDC.DispenseAsWritten && !isBrand))
              {
                hasMatchingNdc = true;
                isNotDAW = false;
                break;
              }
              else if (sigNDC.DispenseAsWritten)
              {
                isNotDAW = true;
              }
            }
            else if (sigNDC.DispenseAsWritten)
            {
              isNotDAW = true;
            }
          }
        }
      }

      // A match resets isNotDAW and ends the loop, so the value returned is true exactly when a
      // compatible NDC was found for the SIG's MEDID.
      if (hasMatchingNdc && !isNotDAW)
      {
        mismatch = true;
      }

      return mismatch;
    }

    /// <summary>
    /// The the RxRefillItem can be accepted if no message is returned from ReasonAcceptNotAvailable
    /// </summary>
    /// <param name="objectContext">Database connection</param>
    /// <param name="rxRefillItem">Current RxRefillItem from a MessageRxRefillData object</param>
    /// <param name="patientUid">Currently selected patient</param>
    /// <returns>
    /// True if ReasonAcceptNotAvailable returns String.Empty
    /// </returns>
    public Boolean CanAccept(ObjectContext objectContext, RxRefillItem rxRefillItem, Guid patientUid)
    {
      // The comparison is with string.Empty, so a null reason also counts as not acceptable.
      return (this.ReasonAcceptNotAvailable(objectContext, rxRefillItem, patientUid) == string.Empty);
    }

    /// <summary>
    /// Converts Message into MessageData.
    /// </summary>
    /// <param name="td">TransmissionData that contains Outbound and an XML file of information.</param>
    /// <returns>MessageRxRefillData from Message.</returns>
    public MessageRxRefillData GetMessageRxRefillData(TransmissionData td)
    {
      if (td == null)
      {
        return null;
      }

      // An empty Guid from RequestId ends the lookup with null, as does any missing record at a
      // later step.
      Guid guid = StringToGuid(td.RequestId);
      if (guid == Guid.Empty)
      {
        return null;
      }

      TransmissionOutbound ob = new TransmissionOutboundFactory(td.Context).FindObject(guid);
      if (ob == null)
      {
        return null;
      }

      return this.GetMessageRxRefillData(ob);
    }

    /// <summary>
    /// Converts Message into MessageData.
    /// </summary>
    /// <param name="ob">TransmissionOutbound that contains Message and an XML file of information.</param>
    /// <returns>MessageRxRefillData from Message.</returns>
    public MessageRxRefillData GetMessageRxRefillData(TransmissionOutbound ob)
    {
      if (ob == null)
      {
        return null;
      }

      Message msg = new MessageFactory(ob.Context).FindObject(ob.ForeignObjectUid);
      if (msg == null)
      {
        return null;
      }

      return this.GetMessageRxRefillData(msg);
    }

    /// <summary>
    /// Converts Message into MessageData.
    /// </summary>
    /// <param name="msg">Message that contains an XML file of information.</param>
    /// <returns>MessageRxRefillData from Message.</returns>
    public MessageRxRefillData GetMessageRxRefillData(Message msg)
    {
      if (msg == null)
      {
        return null;
      }

      DynamicQualifier qual = new DynamicQualifier();
      qual.AppendCondition("MessageUid", msg.MessageUid);
      // Only the refill request message type gives data. Its Message_Rx_Refill_Request is read
      // from the context by MessageUid, and any other type returns null.
      if (msg.MessageTypeUid == SystemGuid.RxRefillRequestMessageType)
      {
        Message_Rx_Refill_Request rereq = msg.Context.GetLocalObject<Message_Rx_Refill_Request>(msg.MessageUid);
        if (rereq == null)
        {
          return null;
        }

        return rereq.MessageDataXML;
      }

      return null;
    }

    /// <summary>
    /// Finds the index of the RxRefillItem from TransmissionData.
    /// </summary>
    /// <param name="td">TransmissionData containing an XML file of RxRefillItem indices.</param>
    /// <returns>Index of the RxRefillItem, null if nothing.</returns>
    public int? GetRxRefillItemIndex(TransmissionData td)
    {
      if (td == null)
      {
        return null;
      }

      Guid guid = StringToGuid(td.RequestId);
      if (guid == Guid.Empty)
      {
        return null;
      }

      TransmissionOutbound ob = new TransmissionOutboundFactory(td.Context).FindObject(guid);
      if (ob == null)
      {
        return null;
      }

      return this.GetRxRefillItemIndex(ob);
    }

    /// <summary>
    /// Finds the index of the RxRefillItem from TransmissionOutbound.
    /// </summary>
    /// <param name="ob">TransmissionOutbound containing an XML file of RxRefillItem indices.</param>
    /// <returns>Index of the RxRefillItem, null if nothing.</returns>
    public int? GetRxRefillItemIndex(TransmissionOutbound ob)
    {
      if (ob == null)
      {
        return null;
      }
      
      // The index is read from the control XML at RxRefill/RxRefillIndex, with 0 passed as the
      // default. XDocument.Parse throws on malformed XML.
      return XUtil.GetElementValue(XDocument.Parse(ob.TransmissionControlXML), "//RxRefill/RxRefillIndex", 0);
    }

    /// <summary>
    /// Retrieves the selected RxRefill item from MessageRxRefillData using the TransmissionControlXML indices.
    /// </summary>
    /// <param name="td">TransmissionData that contains Outbound and an XML file of information for RxRefillItem.</param>
    /// <returns>RxRefillItem requested from the RxRefill message.</returns>
    public RxRefillItem GetRxRefillItem(TransmissionData td)
    {
      if (td == null)
      {
        return null;
      }

      Guid guid = StringToGuid(td.RequestId);
      if (guid == Guid.Empty)
      {
        return null;
      }

      TransmissionOutbound ob = new TransmissionOutboundFactory(td.Context).FindObject(guid);
      if (ob == null)
      {
        return null;
      }

      return this.GetRxRefillItem(ob);
    }

    /// <summary>
    /// Retrieves the selected RxRefill item from MessageRxRefillData using the TransmissionControlXML indices.
    /// </summary>
    /// <param name="ob">TransmissionOutbound that contains Message and an XML file of information for RxRefillItem.</param>
    /// <returns>RxRefillItem requested from the RxRefill message.</returns>
    public RxRefillItem GetRxRefillItem(TransmissionOutbound ob)
    {
      if (ob == null)
      {
        return null;
      }

      // The index is read before the message is looked up, so malformed control XML throws even
      // when no message exists.
      int rxRefillIndex = XUtil.GetElementValue(XDocument.Parse(ob.TransmissionControlXML), "//RxRefill/RxRefillIndex", 0);
      Message msg = new MessageFactory(ob.Context).FindObject(ob.ForeignObjectUid);
      if (msg == null)
      {
        return null;
      }

      return this.GetRxRefillItem(msg, rxRefillIndex);
    }

    /// <summary>
    /// Retrieves the selected RxRefill item from MessageRxRefillData using the TransmissionControlXML indices.
    /// </summary>
    /// <param name="msg">Message that contains an XML file of information</param>
    /// <param name="rxRefillIndex">RxRefillIndex from TransmissionControlXML in TransmissionOutbound</param>
    /// <returns>RxRefillItem requested from the RxRefill message.</returns>
    public RxRefillItem GetRxRefillItem(Message msg, int rxRefillIndex)
    {
      var messageDataObject = this.GetMessageRxRefillData(msg);
      if (messageDataObject == null)
      {
        return null;
      }

      if (messageDataObject.RxRefillItems == null)
      {
        return null;
      }

      // Out-of-range indexes give null rather than throwing. Example: with 2 items, index 2 is
      // rejected and index 1 is returned.
      if (rxRefillIndex < 0 || messageDataObject.RxRefillItems.Count <= rxRefillIndex)
      {
        return null;
      }

      return messageDataObject.RxRefillItems[rxRefillIndex];
    }

    /// <summary>
    /// Validates if the service site or ordering provider has a financial center assigned.
    /// </summary>
    /// <param name="oc">A new connection or the caller's connection.</param>
    /// <param name="serviceSiteUid">The service site to check.</param>
    /// <param name="providerUid">The user's default provider to check.</param>
    /// <returns>
    /// A List of validation messages or an empty List.
    /// </returns>
    public List<string> ValidateFinancialCenter(ObjectContext oc, Guid serviceSiteUid, Guid providerUid)
    {
      var ret = new List<string>();

      // Missing input gives an empty list, so an empty Uid is never reported as a missing
      // financial center.
      if (serviceSiteUid == Guid.Empty || providerUid == Guid.Empty)
        return ret;

      // Checked in order: the site's own center, the provider's default site's center, then the
      // provider's own center. Example: a site with no center whose provider has one gives an
      // empty list. The message is added only when all three lack one.
      var serviceSite = new ListServiceSiteFactory(oc).FindObject(serviceSiteUid);
      if (serviceSite != null && serviceSite.FinancialCenterUid != Guid.Empty)
        return ret;

      var prov = new ProviderFactory(oc).FindObject(providerUid);
      if (prov is not null && prov.DefaultServiceSiteUid != Guid.Empty
	      && prov.DefaultServiceSite.FinancialCenterUid != Guid.Empty)
	    return ret;

      if (prov is not null && prov.FinancialCenterUid != Guid.Empty)
        return ret;

      ret.Add("Service Site does not have a Financial Center set");
      return ret;
    }
  }
}
