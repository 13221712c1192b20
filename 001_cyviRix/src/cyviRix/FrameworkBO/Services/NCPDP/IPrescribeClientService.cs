/*
 * Declares the electronic prescription operations that work on patient and visit medication
 * records. These cover cancelling a prescription, handling incoming change and refill request
 * messages, removing and reloading workflow medications, changing a history-only prescription,
 * prior authorization transport, and resolving pharmacy ids. The change and refill groups each
 * declare Initialize, Select, Create, Send and ResetUnmatched members. Initialize, Create and Send
 * come as overloads: one takes only the message, and the other also takes a ChangeRxItem or
 * RxRefillItem, plus a visit or an index where that step needs one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using cyviRix.Prm.BusinessObject;
using static cyviRix.Prm.BusinessObject.MessageChangeRxData;
using static cyviRix.Prm.BusinessObject.MessageRxRefillData;
using Neo.Core;
using cyviRix.Prm.BusinessObject.NonEntityObjects.NCPDP.Script;
using cyviRix.FrameworkBO.Util;
using AppService.Core.Models.Medication;
using AppService.Core.Repositories.Medication;
using AppService.Frameworks.Validation;

namespace cyviRix.FrameworkBO.Services.NCPDP
{
    public interface IPrescribeClientService
    {

        /// <summary>
        /// Returns the patient medication built for the given visit medication; the flag is
        /// optional, and callers that omit it pass false.
        /// </summary>
        RelPatientMedication AddVisitToPatientMedication(RelVisitMedication relVisitMedication, bool haveRpmReferenceUniqueMedicationSig = false);
        /// <summary>
        /// Takes the loaded patient, provider, pharmacy and eligibility records rather than their
        /// ids, plus the visit medication's Guid. refillQuantity and startDate are nullable, so
        /// null is a legal argument for each.
        /// </summary>
        SigwriterResultsDto SigFromRxMedication(ObjectContext objectContext, bool rpmMatchGuaranteed, cyviRix.Prm.BusinessObject.Patient patient, RelPatientMedication rpm, RxMedication rxMedication, ViewSearchDrugsAndSigs vsd, cyviRix.Prm.BusinessObject.Provider provider, cyviRix.Prm.BusinessObject.ListPharmacy pharmacy, cyviRix.Prm.BusinessObject.PatienteRxEligibility pex, Guid relVisitMedicationUid, short? refillQuantity, DateTime? startDate);

        /// <summary>
        /// The five trailing Guids share one type, so the compiler does not catch arguments passed
        /// in the wrong order; keep pharmacy, provider, supervising provider, current user and
        /// service site in that sequence.
        /// </summary>
        TransmissionOutbound SendCancelRx(RelPatientMedication rpm, Guid pharmacyUid, Guid providerUid, Guid supervisingProviderUid, Guid currentUserGuid, Guid serviceSiteUid);


        /// <summary>
        /// May use, because it updates the changeRxItem, which would eventually read
        /// any visit - if there were messages sent.
        /// </summary>
        /// <param name="changeRxItem"></param>
        void ResetUnmatched(ChangeRxItem changeRxItem);

        /// <summary>
        /// Overloads are chosen at compile time by the declared type of msg and by whether a
        /// ChangeRxItem is passed; both message types use the same parameter shapes.
        /// </summary>
        void InitializeChangeRx(Message_Electronic_Rx_Change_Request msg, Guid patientUid);

        void InitializeChangeRx(Message_Electronic_Rx_Change_Request msg, ChangeRxItem changeRxItem, Guid patientUid);
        void InitializeChangeRx(Message_Electronic_Prior_Authorization_Info_Request msg, Guid patientUid);
        void InitializeChangeRx(Message_Electronic_Prior_Authorization_Info_Request msg, ChangeRxItem changeRxItem, Guid patientUid);

        /// <summary>
        /// Receive an index to the target request in the change Rx Item - find what is
        /// currently being written to in patientUid
        /// </summary>
        /// <param name="objectContext"></param>
        /// <param name="changeRxItem"></param>
        /// <param name="acceptChangeRequestIndex"></param>
        /// <param name="patientUid"></param>
        SigwriterResultsDto SelectRequestedChangeRx(ObjectContext objectContext, ChangeRxItem changeRxItem, int? acceptChangeRequestIndex, Guid patientUid);
        Visit CreateChangeRxMedications(
             Message_Electronic_Rx_Change_Request msg,
             Guid patientUid,
             Guid currentUserGuid,
             cyviRix.Framework.Context.PRMServerContext serverContext, string customerNumber, ConsentParameters consentParameters);
        /// <summary>
        /// Takes an existing Visit and returns a Visit; the signature does not tie the returned
        /// instance to the one passed in.
        /// </summary>
        Visit CreateChangeRxMedications(Message_Electronic_Rx_Change_Request msg,
                        ChangeRxItem changeRxItem,
                        Visit visit,
                        Guid patientUid,
                        Guid currentUserGuid,
                        cyviRix.Framework.Context.PRMServerContext serverContext, string customerNumber, ConsentParameters consentParameters
                        );

        void SendChangeRx(
            Message_Electronic_Rx_Change_Request msg,
            Guid patientUid,
            Guid currentUserGuid);
        /// <summary>
        /// Adds the item, the position of the request within it and a workflow flag to the
        /// message-only form. changeRxItemIndex is a plain int, so there is no null case here,
        /// unlike the nullable index that SelectRequestedChangeRx takes.
        /// </summary>
        void SendChangeRx(Message_Electronic_Rx_Change_Request msg,
            ChangeRxItem changeRxItem, int changeRxItemIndex, bool isRxWorkflowProcess,
            Guid patientUid,
            Guid currentUserGuid);
        void SendChangeRx(
            Message_Electronic_Prior_Authorization_Info_Request msg,
            Guid patientUid,
            Guid currentUserGuid);
        void SendChangeRx(Message_Electronic_Prior_Authorization_Info_Request msg,
            ChangeRxItem changeRxItem, int changeRxItemIndex, bool isRxWorkflowProcess,
            Guid patientUid,
            Guid currentUserGuid);

        /// <summary>
        /// May use, because it updates the changeRxItem, which would eventually read
        /// any visit - if there were messages sent.
        /// </summary>
        /// <param name="rxRefillItem"></param>
        void ResetUnmatched(RxRefillItem rxRefillItem);
        /// <summary>
        /// reinitialize is optional and defaults to false on both InitializeRxRefill overloads.
        /// </summary>
        void InitializeRxRefill(Message_Rx_Refill_Request msg,
            Guid patientUid, bool reinitialize = false);
        void InitializeRxRefill(Message_Rx_Refill_Request msg,
            RxRefillItem rxRefillItem,
            Guid patientUid, bool reinitialize = false);

        /// <summary>
        /// acceptRefillRequestIndex is nullable, so null is a legal argument; the result is the
        /// same SigwriterResultsDto type that SigFromRxMedication returns.
        /// </summary>
        SigwriterResultsDto SelectRequestedRxRefill(ObjectContext objectContext, RxRefillItem rxRefillItem,
            int? acceptRefillRequestIndex,
            Guid patientUid);

        Visit CreateRxRefillMedications(
             Message_Rx_Refill_Request msg,
             Guid patientUid,
             Guid currentUserGuid,
             cyviRix.Framework.Context.PRMServerContext serverContext, string customerNumber, ConsentParameters consentParameters);

        /// <summary>
        /// Intended to repair the visit by completely removing the Rx that was potentially 
        /// created through the functions above.
        /// </summary>
        /// <param name="msg"></param>
        /// <param name="rxRefillItem"></param>
        /// <param name="visit"></param>
        /// <param name="patientUid"></param>
        /// <param name="currentUserGuid"></param>
        /// <param name="serverContext"></param>
        /// <param name="customerNumber"></param>
        /// <param name="consentParameters"></param>
        /// <returns>The replacement visit - notably in-memory - is why we need it</returns>
        Visit CreateRxRefillMedications(
            Message_Rx_Refill_Request msg,
            RxRefillItem rxRefillItem,
             Visit visit,
            Guid patientUid,
            Guid currentUserGuid,
            cyviRix.Framework.Context.PRMServerContext serverContext, string customerNumber, ConsentParameters consentParameters);

        void SendRxRefill(
            Message_Rx_Refill_Request msg,
            Guid patientUid,
            Guid currentUserGuid);
        void SendRxRefill(Message_Rx_Refill_Request msg,
            RxRefillItem rxRefillItem, int rxRefillItemIndex, bool isRxWorkflowProcess,
            Guid patientUid,
            Guid currentUserGuid);

        /// <summary>
        /// The acting user is identified by both a login name and a login Guid.
        /// </summary>
        void RemoveRxWorkflow(RelVisitMedication  rvm, string loginName, Guid loginUid);

        /// <summary>
        /// rvmIdMapping is an out list of (oldRvmId, newRvmId) pairs that the implementation must
        /// assign before returning normally; the tuple names let callers read each pair by field
        /// instead of Item1 and Item2.
        /// </summary>
        List<RelVisitMedication> GetRxWorkflowVisitMedications(ObjectContext objectContext, List<Guid> relVisitMedicationIds, string clientId, Guid loginUid, string loginName,
            ConsentParameters consentParameters, cyviRix.Framework.Context.PRMServerContext serverContext, out List<(Guid oldRvmId, Guid newRvmId)> rvmIdMapping);

        #region Change RX from History

        Visit GetChangeRxFromHistoryOnlyVisit(ObjectContext oc, Guid patientId, Guid visitId, Guid serviceSiteId, Guid serviceSiteTypeId, Guid currentUserId);

        /// <summary>
        /// The result comes wrapped in a CommandResult rather than as a bare DTO, as with
        /// ChangePrescriptionFromHistoryOnly.
        /// </summary>
        CommandResult<StartChangeFromHistoryOnlyResponseDto> StartChangePrescriptionFromHistoryOnly(ObjectContext oc, Guid patientId, Guid visitId, Guid relPatientMedicationId, Guid currentUserId, ConsentParameters consentParameters);

        /// <summary>
        /// Takes both the id of the patient medication to discontinue and the SigwriterResultsDto
        /// for the new prescription; norsaviaClientUtil is supplied by the caller.
        /// </summary>
        CommandResult<ChangePrescriptionFromHistoryOnlyResponseDto> ChangePrescriptionFromHistoryOnly(
            ObjectContext oc,
            Guid patientId,
            Guid visitId,
            Guid discontinueRpmId,
            Guid currentUserId,
            SigwriterResultsDto prescription,
            ConsentParameters consentParameters,
            cyviRix.Framework.Context.PRMServerContext serverContext,
            string customerNumber, INorsaviaClientUtil norsaviaClientUtil);


        #endregion Change RX from History

        #region EPA TRANSPORT - Enhanced prior authorization transport

        //send method
        TransmissionOutbound SendePATransport(RelVisitMedication rvm, Guid currentUserGuid, out List<string> Warnings);
        //validate method
        bool ValidateePATransport(RelVisitMedication rvm, Guid currentUserGuid, out List<string> Warnings);

        #endregion

        /// <summary>
        /// masterPharmacyId and pharmacyClearinghouseId are ref, so callers must assign them before
        /// the call, and they keep the caller's values wherever the implementation does not
        /// overwrite them. The ObjectContext comes last here, unlike in
        /// GetPharmacyFromMasterPharmacy.
        /// </summary>
        void GetPharmacyBasedIds(Guid pharmacyId, ref Guid masterPharmacyId, ref Guid pharmacyClearinghouseId, ObjectContext oc);

        /// <summary>
        /// Takes a master pharmacy Guid, of the kind GetPharmacyBasedIds fills in, and returns a
        /// pharmacy Guid.
        /// </summary>
        Guid GetPharmacyFromMasterPharmacy(ObjectContext objectContext, Guid masterPharmacyUid);
    }
}
