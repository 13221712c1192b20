using System;
using System.Collections.Generic;
using System.Linq;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using PrescribeUtil = global::FrameworkBO.Util.NCPDP.ePrescribeUtil;

namespace cyviRix.FrameworkBO.Services.NCPDP
{
    /// <summary>
    /// The checks the service shares with the e-prescribing utility, which holds them: prescriber, drug and sig,
    /// whether a pharmacy's request can be accepted, and how many of a visit's prescriptions are ready.
    /// </summary>
    public partial class PrescribeService
    {
        /// <summary>The prescriber's directory entry and the user acting as the prescriber's agent.</summary>
        public List<string> ValidatePVD_PC(ePrescribeType ePrescribeType, ProviderDirectory providerDirectory, Person authorizingPrescriberAgent,
            ListPharmacy pharmacy, bool isControlledDrug, bool includeInformationalWarnings)
        {
            return PrescribeUtil.ValidatePVD_PC((PrescribeUtil.ePrescribeType)ePrescribeType, providerDirectory, authorizingPrescriberAgent, isControlledDrug);
        }

        /// <summary>The drug, its directions, quantity and refills as the message will carry them.</summary>
        public List<string> ValidateDRU(ePrescribeType ePrescribeType, MedicationSIG medicationSIG, ListPharmacy pharmacy, bool includeInformationalWarnings)
        {
            return PrescribeUtil.ValidateDRU(medicationSIG);
        }

        /// <summary>Why the pharmacy's change request can't be accepted as chosen; String.Empty when it can.</summary>
        public string ReasonAcceptNotAvailable(ObjectContext objectContext, MessageChangeRxData.ChangeRxItem changeRxItem, Guid patientUid)
        {
            return PrescribeUtil.ReasonAcceptNotAvailable(objectContext, changeRxItem, patientUid);
        }

        /// <summary>Why the pharmacy's refill request can't be accepted by the user who submits it; String.Empty when it can.</summary>
        public string ReasonAcceptNotAvailable(ObjectContext objectContext, MessageRxRefillData.RxRefillItem rxRefillItem, Guid patientUid)
        {
            return string.Join("; ", EPrescribeWarnings(objectContext, rxRefillItem, patientUid, rxRefillItem.SubmitByUid).Where(w => !string.IsNullOrEmpty(w)));
        }

        public int PrescriptionCount(Visit vis)
        {
            return PrescribeUtil.PrescriptionCount(vis);
        }

        public int EPrescriptionCount(Visit vis)
        {
            return PrescribeUtil.EPrescriptionCount(vis);
        }

        public int EPrescriptionCountWithoutReadyToPrescribe(Visit vis)
        {
            return PrescribeUtil.EPrescriptionCountWithoutReadyToPrescribe(vis);
        }

        public int NonEPrescriptionCount(Visit vis)
        {
            return PrescribeUtil.NonEPrescriptionCount(vis);
        }

        public int ReadyToPrescribeCount(Visit vis)
        {
            return PrescribeUtil.ReadyToPrescribeCount(vis);
        }
    }
}
