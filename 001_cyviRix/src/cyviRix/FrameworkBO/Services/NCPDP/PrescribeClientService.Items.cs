/*
 * Turns one answered item of a pharmacy change or refill request into a prescription on a visit.
 * Each public entry point validates the item first and throws with the validation messages if it
 * fails, and a denied item returns the visit unchanged. Otherwise AddItemPrescription reuses the
 * visit passed in or, when it is null, creates a completed refill visit dated today. It then
 * deserializes the item's VisitPrescription, adds it to that visit and stores the new row's id on
 * the item. The returned visit is meant to be passed back in for the message's later items, and
 * the entry point then marks the message's data as changed.
 */
using System;
using cyviRix.Framework.Context;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using Neo.Framework;
using AppService.Core.Models.Medication;
using AppService.Core.Repositories.Medication;

namespace cyviRix.FrameworkBO.Services.NCPDP
{
    /// <summary>
    /// One item of a pharmacy's change or refill request turned into a prescription: the items of a message share
    /// one completed refill visit of today (made for the first item answered), and each answered item gets the
    /// prescription its VisitPrescription describes.
    /// </summary>
    public partial class PrescribeClientService
    {
        public Visit CreateChangeRxMedications(Message_Electronic_Rx_Change_Request msg, MessageChangeRxData.ChangeRxItem changeRxItem, Visit visit,
            Guid patientUid, Guid currentUserGuid, PRMServerContext serverContext, string customerNumber, ConsentParameters consentParameters)
        {
            // Validation runs before the deny check, so even a denied item that fails validation
            // throws.
            if (!_prescribeService.ValidateChangeRx(msg.Context, changeRxItem, patientUid, currentUserGuid))
            {
                throw new Exception("ChangeRx does not validate:  " + string.Join("; ", changeRxItem.ValidationErrors) + "; ");
            }
            // A denied change adds nothing and returns the visit as given, which may still be
            // null.
            if (changeRxItem.AcceptChangeRequest == DenyRx)
            {
                return visit;
            }
            visit = AddItemPrescription(msg.Context, changeRxItem, visit, patientUid, currentUserGuid, serverContext, customerNumber, consentParameters);
            // Only the change path records the visit id on the item. The refill path keeps just
            // the medication id set in AddItemPrescription.
            changeRxItem.VisitUid = visit.VisitUid;
            msg.MessageDataXML.SetChanged();
            return visit;
        }

        public Visit CreateRxRefillMedications(Message_Rx_Refill_Request msg, MessageRxRefillData.RxRefillItem rxRefillItem, Visit visit,
            Guid patientUid, Guid currentUserGuid, PRMServerContext serverContext, string customerNumber, ConsentParameters consentParameters)
        {
            if (!_prescribeService.ValidateRxRefill(msg.Context, rxRefillItem, patientUid, currentUserGuid))
            {
                // The exception text comes from EPrescribeWarnings rather than from a stored list
                // of validation errors.
                throw new Exception("RxRefill does not validate:  " + string.Join("; ", _prescribeService.EPrescribeWarnings(msg.Context, rxRefillItem, patientUid, currentUserGuid)) + "; ");
            }
            // A refill with no answer, a deny, or no stored prescription text adds nothing and
            // returns the visit as given.
            if (rxRefillItem.AcceptRefillRequest == null || rxRefillItem.AcceptRefillRequest == DenyRx || string.IsNullOrEmpty(rxRefillItem.VisitPrescription))
            {
                return visit;
            }
            visit = AddItemPrescription(msg.Context, rxRefillItem, visit, patientUid, currentUserGuid, serverContext, customerNumber, consentParameters);
            msg.MessageDataXML.SetChanged();
            return visit;
        }

        /// <summary>The prescription the pharmacy's change request asks for (the alternative chosen), built as the e-prescribing utility builds it.</summary>
        public SigwriterResultsDto SelectRequestedChangeRx(ObjectContext objectContext, MessageChangeRxData.ChangeRxItem changeRxItem, int? acceptChangeRequestIndex, Guid patientUid)
        {
            return global::FrameworkBO.Util.NCPDP.ePrescribeUtil.SelectRequestedChangeRx(objectContext, changeRxItem, acceptChangeRequestIndex, patientUid);
        }

        /// <summary>
        /// An electronic refill request: the sig is built the same way as for a manual one, from the medication
        /// the pharmacy's request message carries and the patient's history medication it matched.
        /// </summary>
        private SigwriterResultsDto SelectRequestedRxRefillElectronic(ObjectContext objectContext, MessageRxRefillData.RxRefillItem rxRefillItem, int? acceptChangeRequestIndex, Guid patientUid)
        {
            // Electronic and manual refills share one builder, and the index is passed through
            // unchanged.
            return SelectRequestedRxRefillManual(objectContext, rxRefillItem, acceptChangeRequestIndex, patientUid);
        }

        private Visit AddItemPrescription(ObjectContext objectContext, MessageRxRequestItem item, Visit visit, Guid patientUid, Guid currentUserGuid,
            PRMServerContext serverContext, string customerNumber, ConsentParameters consentParameters)
        {
            // A visit is created only when none is passed in. Its provider, rendering provider and
            // service site come from this item, so later items that share the visit keep the first
            // item's values.
            if (visit == null)
            {
                visit = new VisitFactory(objectContext).CreateObject(Guid.NewGuid());
                visit.VisitDate = DateTime.Now.Date;
                visit.PatientUid = patientUid;
                visit.CompletedDate = DateTime.Now.Date;
                visit.IsCompleted = true;
                visit.VisitTypeUid = SystemGuid.VisitType_Refill;
                visit.ProviderUid = item.ProviderUid;
                visit.RenderingProviderUid = item.ProviderUid;
                visit.ServiceSiteUid = item.ServiceSiteUid;
            }
            SigwriterResultsDto prescription = _prescribeService.DeserializeVisitPrescriptionDto(item.VisitPrescription);
            var result = _visitRxService.AddPrescription(objectContext, currentUserGuid, consentParameters, serverContext, customerNumber,
                new cyviRix.FrameworkBO.Util.NorsaviaClientUtil(), visit, prescription);
            // A failed add throws before the item's RelVisitMedicationUid is set, so the item
            // keeps its earlier value.
            if (!result.IsSuccess)
            {
                throw new Exception("Prescription does not validate:  " + result.GetErrorDescription() + "; ");
            }
            item.RelVisitMedicationUid = result.Result.RelVisitMedicationUid;
            return visit;
        }
    }
}
