/*
 * Declares the electronic prescribing contract for visit medications. It covers validating a
 * prescription and collecting its warnings, marking items ready to prescribe and undoing that, and
 * generating and submitting outbound messages. It also handles change, refill, cancel and
 * transmission-error traffic. Many lookups come as overloads that take a TransmissionData, a
 * TransmissionOutbound or a Message, so callers can start from whichever record they hold. Sig
 * text, directions and per-visit counts are computed from a SigwriterResultsDto or a Visit.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Collections;
using AppService.Core.Models.Medication;
using AppService.Core.Models.Patients;
using cyviRix.Prm.BusinessObject;
using cyviRix.Prm.BusinessObject.NonEntityObjects.NCPDP.Script;
using Neo.Core;

namespace cyviRix.FrameworkBO.Services.NCPDP
{
    public interface IPrescribeService
    {
        /// <summary>
        /// EPrescribeValidate returns one string, while EPrescribeWarnings with the same arguments
        /// returns a list. The two license flags and includeInformationalWarnings come from the
        /// caller, so each call site decides them.
        /// </summary>
        string EPrescribeValidate(RelVisitMedication rvm, bool isRefillAccept, Guid currentUserGuid, bool eRxLicensePractice, bool eRxLicenseProvider, bool includeInformationalWarnings);
        List<string> EPrescribeWarnings(RelVisitMedication rvm, bool isRefillAccept, Guid currentUserGuid, bool eRxLicensePractice, bool eRxLicenseProvider, bool includeInformationalWarnings);
        /// <summary>
        /// The three optional flags default to including ready-to-prescribe items, not stopping on
        /// invalid pharmacy instructions, and leaving the EPCS flag off. A caller passing only rvm
        /// and bSet gets those defaults.
        /// </summary>
        bool EPrescribeStatus(RelVisitMedication rvm, bool bSet, bool includeReadyToPrescribe = true, bool stopInvalidPharmacyInstructions = false, bool IsDrFirstEPCS = false);
        /// <summary>
        /// One overload works from a whole Visit and the other from an explicit list. Both return a
        /// List&lt;RelVisitMedication&gt;, the same type CancelMarkReadyToPrescribe accepts, so a
        /// returned list can be handed straight to it.
        /// </summary>
        List<RelVisitMedication> MarkReadyToPrescribe(Visit vis, bool stopInvalidPharmacyInstructions = false);
        List<RelVisitMedication> MarkReadyToPrescribe(List<RelVisitMedication> list, bool stopInvalidPharmacyInstructions = false);
        void CancelMarkReadyToPrescribe(List<RelVisitMedication> markedItems);
        List<Guid> PrintRelVisitMedication(Visit vis);
        /// <summary>
        /// The two SubmitERx overloads differ only in the int sequentialNumber. In both,
        /// restrictGenerateToRelVisitMedication defaults to null and the uid-assignment flag
        /// defaults to false.
        /// </summary>
        bool SubmitERx(Visit vis, Guid authorizingPrescriberAgentUid, List<RelVisitMedication> eRxMeds, RelVisitMedication restrictGenerateToRelVisitMedication = null, bool assignRelVisitMedicationUid2eRxOutboundUid = false);

        bool SubmitERx(Visit vis, Guid authorizingPrescriberAgentUid, int sequentialNumber, List<RelVisitMedication> eRxMeds, RelVisitMedication restrictGenerateToRelVisitMedication = null, bool assignRelVisitMedicationUid2eRxOutboundUid = false);

        /// <summary>
        /// sequentialNumberPassedIn defaults to -1. The second overload takes relatesToMessageID in
        /// place of the XmlNode and number, and its uid-assignment flag has no default, so callers
        /// must pass it.
        /// </summary>
        TransmissionOutbound GenerateERxMessage(RelVisitMedication rvm, XmlNode xmlNode, int sequentialNumberPassedIn = -1, bool assignRelVisitMedicationUid2eRxOutboundUid = false, bool IsDrFirstEPCS = false);
        TransmissionOutbound GenerateERxMessage(RelVisitMedication rvm, bool assignRelVisitMedicationUid2eRxOutboundUid, string relatesToMessageID, bool IsDrFirstEPCS = false);
        /// <summary>
        /// Nothing is returned; the result comes back only through the ref warningText. Because it
        /// is a ref parameter, callers must pass an assigned string variable. ndcList has the same
        /// type that GetViewFindNDC returns.
        /// </summary>
        void CheckForLaterDiscontinue(Guid PatientOriginalNewRXUid, RelPatientMedication _pharmacyRequestedMedication, IEntityObjectList<ViewFindNDC> ndcList, ref string warningText);
        Guid AutomapMedicationNDCConflict(RelPatientMedication _pharmacyRequestedMedication, string ndcString);
        (bool isControlled, string drugSchedule) IsControlledDrug(SigwriterResultsDto visitPrescriptionDto, RxMedication selectedMedication,
            RxPatient rxPatient,
            Patient patient);
        /// <summary>
        /// Takes the same four arguments as IsControlledDrug, which returns a pair of a controlled
        /// flag and a schedule string.
        /// </summary>
        string ScheduleEPCS(SigwriterResultsDto visitPrescriptionDto, RxMedication selectedMedication, RxPatient rxPatient,
            Patient patient);
        RelPatientMedication MatchOriginalRx(ObjectContext objectContext, Guid patientUid,
            string relatesToMessageID, string ndcstring, string rxnormstring);
        IEntityObjectList<ViewFindNDC> GetViewFindNDC(ObjectContext objectContext, string ndc);
        /// <summary>
        /// Pairs with DeserializeVisitPrescriptionDto to turn the dto into a string and back.
        /// suppressFormularyResults defaults to false.
        /// </summary>
        string SerializeVisitPrescriptionDto(SigwriterResultsDto dto, bool suppressFormularyResults = false);
        SigwriterResultsDto DeserializeVisitPrescriptionDto(string visitPrescription);

        /// <summary>
        /// ValidateDuplicateScript has three overloads, each returning a list of strings. They
        /// start from a RelVisitMedication, a refill item with a context and patient, or an
        /// outbound transmission with its error data.
        /// </summary>
        List<string> ValidateDuplicateScript(RelVisitMedication rvm);
        /// <summary>
        /// errors is an out parameter, so every implementation must assign it before returning
        /// normally. Callers therefore get a list reference, which may be null, whatever the bool
        /// says.
        /// </summary>
        bool CanCancelRxMedication(RelPatientMedication rpm, out List<string> errors);
        bool ValidateCancelRx(RelPatientMedication rpm, Guid pharmacyUid, Guid providerUid, Guid supervisingProviderUid, Guid currentUserGuid, Guid serviceSiteUid, out List<string> errors);
        string CalculateDirections(SigwriterResultsDto dto);
        /// <summary>
        /// Of the three sig calculations, only this one takes an ePrescribeType, so its text can
        /// vary by message kind.
        /// </summary>
        string CalculateSigText(SigwriterResultsDto dto, ePrescribeType prescribeType);
        string CalculateFullTextSig(SigwriterResultsDto dto);
        /// <summary>
        /// Two overloads validate a whole message: a change request or a prior authorization info
        /// request. The third validates one ChangeRxItem and also needs an ObjectContext.
        /// </summary>
        bool ValidateChangeRx(Message_Electronic_Rx_Change_Request msg, Guid patientUid, Guid currentUserGuid);
        bool ValidateChangeRx(Message_Electronic_Prior_Authorization_Info_Request msg, Guid patientUid, Guid currentUserGuid);
        bool ValidateChangeRx(Neo.Core.ObjectContext objectContext, MessageChangeRxData.ChangeRxItem changeRxItem, Guid patientUid, Guid currentUserGuid);
        /// <summary>
        /// SetAcceptWithChangesRequest, CanAccept and ReasonAcceptNotAvailable exist for
        /// ChangeRxItem here and again for RxRefillItem below, with matching parameters.
        /// </summary>
        void SetAcceptWithChangesRequest(Neo.Core.ObjectContext objectContext, MessageChangeRxData.ChangeRxItem changeRxItem, Guid patientUid);
        bool CanAccept(Neo.Core.ObjectContext objectContext, MessageChangeRxData.ChangeRxItem changeRxItem, Guid patientUid);
        string ReasonAcceptNotAvailable(Neo.Core.ObjectContext objectContext, MessageChangeRxData.ChangeRxItem changeRxItem, Guid patientUid);
        MessageChangeRxData GetMessageChangeRxData(TransmissionData td);
        MessageChangeRxData GetMessageChangeRxData(TransmissionOutbound ob);
        MessageChangeRxData GetMessageChangeRxData(Message msg);
        /// <summary>
        /// The index is a nullable int, so callers must handle a null result before passing it to
        /// GetChangeRxItem(Message, int).
        /// </summary>
        int? GetChangeRxItemIndex(TransmissionData td);
        int? GetChangeRxItemIndex(TransmissionOutbound ob);
        MessageChangeRxData.ChangeRxItem GetChangeRxItem(TransmissionData td);
        MessageChangeRxData.ChangeRxItem GetChangeRxItem(TransmissionOutbound ob);
        MessageChangeRxData.ChangeRxItem GetChangeRxItem(Message msg, int changeRxIndex);
        /// <summary>
        /// Refill members mirror the change-request members above, from validation and warnings
        /// through data, index and item lookups.
        /// </summary>
        void SetAcceptWithChangesRequest(Neo.Core.ObjectContext objectContext, MessageRxRefillData.RxRefillItem rxRefillItem, Guid patientUid);
        bool ValidateRxRefill(Message_Rx_Refill_Request msg, Guid patientUid, Guid currentUserGuid);
        bool ValidateRxRefill(Neo.Core.ObjectContext objectContext, MessageRxRefillData.RxRefillItem rxRefillItem, Guid patientUid, Guid currentUserGuid);
        List<string> EPrescribeWarnings(Message_Rx_Refill_Request msg, Guid patientUid, Guid currentUserGuid, bool includeInformationalWarnings = false);
        List<string> EPrescribeWarnings(Neo.Core.ObjectContext objectContext, MessageRxRefillData.RxRefillItem rxRefillItem, Guid patientUid, Guid currentUserGuid, bool includeInformationalWarnings = false);
        bool DoesRequestedMedicationMatchFilledMedicationCheckNdc(RelVisitMedication vistMedicationToFill, string ndcRequested);
        bool CanAccept(Neo.Core.ObjectContext objectContext, MessageRxRefillData.RxRefillItem rxRefillItem, Guid patientUid);
        string ReasonAcceptNotAvailable(Neo.Core.ObjectContext objectContext, MessageRxRefillData.RxRefillItem rxRefillItem, Guid patientUid);
        MessageRxRefillData GetMessageRxRefillData(TransmissionData td);
        MessageRxRefillData GetMessageRxRefillData(TransmissionOutbound ob);
        MessageRxRefillData GetMessageRxRefillData(Message msg);
        /// <summary>
        /// As with the change index, a null result must be handled before calling
        /// GetRxRefillItem(Message, int).
        /// </summary>
        int? GetRxRefillItemIndex(TransmissionData td);
        int? GetRxRefillItemIndex(TransmissionOutbound ob);
        MessageRxRefillData.RxRefillItem GetRxRefillItem(TransmissionData td);
        MessageRxRefillData.RxRefillItem GetRxRefillItem(TransmissionOutbound ob);
        MessageRxRefillData.RxRefillItem GetRxRefillItem(Message msg, int rxRefillIndex);
        /// <summary>
        /// acceptRefillRequest is a nullable int and is judged together with the
        /// RelVisitMedication.
        /// </summary>
        bool IsIllegalEPCSReplace(int? acceptRefillRequest, RelVisitMedication rvm);
        List<string> ValidateFinancialCenter(Neo.Core.ObjectContext oc, Guid serviceSiteUid, Guid providerUid);
        List<string> ValidateDuplicateScript(Neo.Core.ObjectContext oc, cyviRix.Prm.BusinessObject.MessageRxRefillData.RxRefillItem rxRefillItem, Guid patientUid);
        List<string> EPAWarnings(RelVisitMedication rvm, Guid currentUserGuid);
        int GetRefillResponseHoursStale(ObjectContext context);
        Guid StringToGuid(string requestId);
        string Scrub(object obj);
        /// <summary>
        /// controlledDrugs is a non-generic Hashtable, so its keys and values are untyped. Caller
        /// and implementation must agree on what it holds.
        /// </summary>
        bool ReadyToPrescribedItemHasControlledDrug(Visit vis, Hashtable controlledDrugs);
        bool PrescribedItemHasControlledDrug(Visit vis);
        /// <summary>
        /// ReasonVisitCantBeCompleted returns a text reason, and VisitCanBeCompleted answers the
        /// same question as a bool.
        /// </summary>
        string ReasonVisitCantBeCompleted(Visit vis);
        bool VisitCanBeCompleted(Visit vis);
        /// <summary>
        /// The count members each return an int for one visit, split by prescription kind and by
        /// ready-to-prescribe state.
        /// </summary>
        int PrescriptionCount(Visit vis);
        int EPrescriptionCount(Visit vis);
        int EPrescriptionCountWithoutReadyToPrescribe(Visit vis);
        int NonEPrescriptionCount(Visit vis);
        int ReadyToPrescribeCount(Visit vis);
        int UnprescribedCount(Visit vis);
        bool HasNotReadyToPrescribeItems(Visit vis);
        bool AutoSelectDefaultQUOM(ObjectContext oc, Guid SigQuomUid, Guid DefaultQuomUid);
        bool AllowUnselectDefaultQUOM(ObjectContext oc, Guid SigQuomUid);
        /// <summary>
        /// One overload returns only the uid of the default workflow status; the other returns the
        /// ListRxWorkflowStatus entity.
        /// </summary>
        Guid GetDefaultRxWorkflowStatusUid(RelVisitMedication rvm);
        ListRxWorkflowStatus GetDefaultRxWorkflowStatus(RelVisitMedication rvm);

        /// <summary>
        /// The element type is nested inside the PrescribeService class, so this interface depends
        /// on that class.
        /// </summary>
        List<PrescribeService.PrescribeServiceObservationValueDto> GetPrescribeServiceObservationValues(
            ObjectContext context,
            Guid patientUid,
            Guid visitUid);

        bool HasFreeFormTextInSig(SIGDetail sd);
        /// <summary>
        /// The tuple's three strings are unnamed, so callers read them as Item1 to Item3.
        /// </summary>
        Tuple<string, string, string> PatientChangeWarning(Message message, Guid selectedGuid);
        Guid MatchRxProvider(ObjectContext oc, RxProvider rxProvider);
        Guid GetProviderUidFromSPI(ObjectContext objectContext, string SPI);
        Guid GetServiceSiteUidFromSPI(ObjectContext objectContext, string SPI);
        /// <summary>
        /// These three members each take an outbound transmission with its error data.
        /// </summary>
        void TransmissionErrorRetry(TransmissionOutbound tob, MessageElectronicTransmissionErrorData messageRx);
        RelVisitMedication TransmissionErrorRelVisitMedication(TransmissionOutbound tob, MessageElectronicTransmissionErrorData messageRx);
        List<string> ValidateDuplicateScript(TransmissionOutbound ob, MessageElectronicTransmissionErrorData messageRx);
        RxStructuredSIGDto GetStructuredSigDto(RelVisitMedication rvm);
        (string directions, string sigText) MedicationHistoryDetailStructuredSIG(eRxMedicationHistoryDetail mhd);
        /// <summary>
        /// The server variant takes an IDBContext, and the client variant takes a PRMServerContext.
        /// </summary>
        bool ReconcileRelSenderDirectAddress_Server(cyviRix.Framework.Interfaces.IDBContext dbContext);
        bool ReconcileRelSenderDirectAddress_Client(cyviRix.Framework.Context.PRMServerContext serverContext);
        /// <summary>
        /// The dictionary is keyed by Guid with lists of PrescriptionDiagnosisDto. That is the list
        /// type SetDefaultMedicationDiagnosis takes for one RelVisitMedication. debugStep defaults
        /// to false.
        /// </summary>
        Dictionary<Guid, List<PrescriptionDiagnosisDto>> GetDefaultMedicationDiagnosis(Visit visit, bool debugStep = false);
        void SetDefaultMedicationDiagnosis(RelVisitMedication rvm, List<PrescriptionDiagnosisDto> ppdList);


        List<PatientProblemDiagnosisDto> GetDefaultPatientProblemDiagnosis(Visit visit, int medidIn);
        /// <summary>
        /// Both checks take raw pharmacy note text and return a bool.
        /// </summary>
        bool NotesFreeExclusion(ObjectContext oc, string pharmacyNote);
        bool NotesMoveInclusion(ObjectContext oc, string pharmacyNote);
    }
}
