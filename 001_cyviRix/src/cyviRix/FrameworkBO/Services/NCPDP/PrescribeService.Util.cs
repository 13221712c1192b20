using System.Linq;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.Util.NCPDP;

namespace cyviRix.FrameworkBO.Services.NCPDP
{
    /// <summary>
    /// The members the other PrescribeService parts call that stand in ePrescribeUtil, the static
    /// version of this service.
    /// </summary>
    public partial class PrescribeService
    {
        /// <summary>
        /// Cache for GetRefillResponseHoursStale: read once from the product parameter, 48 when unset.
        /// </summary>
        private static int? refillResponseHoursStale;

        private readonly IRxParseDirectionService _rxParseDirectionService = new RxParseDirectionService();

        /// <summary>
        /// The value as written into a SCRIPT message: "" for null, "True"/"False" for bools,
        /// otherwise its text with whitespace runs compacted (ePrescribeUtil.Scrub).
        /// </summary>
        public string Scrub(object obj)
        {
            return ePrescribeUtil.Scrub(obj);
        }

        public bool HasNotReadyToPrescribeItems(Visit vis)
        {
            return ePrescribeUtil.HasNotReadyToPrescribeItems(vis);
        }

        /// <summary>The visit's medications ready to prescribe and not yet prescribed (ePrescribeUtil.UnprescribedCount).</summary>
        public int UnprescribedCount(Visit vis)
        {
            return ePrescribeUtil.UnprescribedCount(vis);
        }

        /// <summary>
        /// A zip fits ePrescribing when it has at most 9 characters, all digits.
        /// </summary>
        private bool zipValidate(string zip)
        {
            return zip.Length <= 9 && zip.All(char.IsDigit);
        }

        /// <summary>The NPI with its last digit replaced by the Luhn check digit, as ePrescribeUtil computes it.</summary>
        private static string LunhCheckDigits(string npi) => ePrescribeUtil.LunhCheckDigits(npi);

        public string ReasonVisitCantBeCompleted(Visit vis) => ePrescribeUtil.ReasonVisitCantBeCompleted(vis);

        public bool VisitCanBeCompleted(Visit vis) => ePrescribeUtil.VisitCanBeCompleted(vis);

        public bool PrescribedItemHasControlledDrug(Visit vis) => ePrescribeUtil.PrescribedItemHasControlledDrug(vis);

        public bool ReadyToPrescribedItemHasControlledDrug(Visit vis, System.Collections.Hashtable controlledDrugs) => ePrescribeUtil.ReadyToPrescribedItemHasControlledDrug(vis, controlledDrugs);

        public System.Collections.Generic.List<System.Guid> PrintRelVisitMedication(Visit vis) => ePrescribeUtil.PrintRelVisitMedication(vis);

        public void CancelMarkReadyToPrescribe(System.Collections.Generic.List<RelVisitMedication> markedItems) => ePrescribeUtil.CancelMarkReadyToPrescribe(markedItems);

        public System.Collections.Generic.List<RelVisitMedication> MarkReadyToPrescribe(Visit vis, bool stopInvalidPharmacyInstructions = false)
        {
            return MarkReadyToPrescribe(vis.RelVisitMedicationVisit.ToList(), stopInvalidPharmacyInstructions);
        }

        /// <summary>ePrescribeUtil.MarkReadyToPrescribe for the given items only: returns the items it changed.</summary>
        public System.Collections.Generic.List<RelVisitMedication> MarkReadyToPrescribe(System.Collections.Generic.List<RelVisitMedication> list, bool stopInvalidPharmacyInstructions = false)
        {
            var markedItems = new System.Collections.Generic.List<RelVisitMedication>();
            foreach (RelVisitMedication rvm in list)
            {
                if (!rvm.ReadyToPrescribe && !ePrescribeUtil.ExcludeFromReadyToPrescribe(rvm) && !ePrescribeUtil.excludeFromReadyToPrescribeIfSampleGiven(rvm))
                {
                    rvm.ReadyToPrescribe = true;
                    EPrescribeStatus(rvm, true, true, stopInvalidPharmacyInstructions);
                    markedItems.Add(rvm);
                }
            }
            return markedItems;
        }

        public bool EPrescribeStatus(RelVisitMedication rvm, bool bSet, bool includeReadyToPrescribe = true, bool stopInvalidPharmacyInstructions = false, bool IsDrFirstEPCS = false)
        {
            return ePrescribeUtil.ePrescribeStatus(rvm, bSet, includeReadyToPrescribe);
        }

        /// <summary>ePrescribeUtil.ePrescribeValidate; the informational warnings are among its warnings.</summary>
        public string EPrescribeValidate(RelVisitMedication rvm, bool isRefillAccept, System.Guid currentUserGuid, bool eRxLicensePractice, bool eRxLicenseProvider, bool includeInformationalWarnings)
        {
            return ePrescribeUtil.ePrescribeValidate(rvm, isRefillAccept, currentUserGuid, eRxLicensePractice, eRxLicenseProvider);
        }

        /// <summary>ePrescribeUtil.ePrescribeWarnings; the informational warnings are among its warnings.</summary>
        public System.Collections.Generic.List<string> EPrescribeWarnings(RelVisitMedication rvm, bool isRefillAccept, System.Guid currentUserGuid, bool eRxLicensePractice, bool eRxLicenseProvider, bool includeInformationalWarnings)
        {
            return ePrescribeUtil.ePrescribeWarnings(rvm, isRefillAccept, currentUserGuid, eRxLicensePractice, eRxLicenseProvider);
        }

        /// <summary>
        /// The prescription's own e-prescribing warnings, which a prior authorization request carries too.
        /// This path knows no e-prescribing licence, so the licence warning stays.
        /// </summary>
        public System.Collections.Generic.List<string> EPAWarnings(RelVisitMedication rvm, System.Guid currentUserGuid)
        {
            return ePrescribeUtil.ePrescribeWarnings(rvm, false, currentUserGuid, false, false);
        }

        public bool SubmitERx(Visit vis, System.Guid authorizingPrescriberAgentUid, System.Collections.Generic.List<RelVisitMedication> eRxMeds, RelVisitMedication restrictGenerateToRelVisitMedication = null, bool assignRelVisitMedicationUid2eRxOutboundUid = false)
        {
            return SubmitERx(vis, authorizingPrescriberAgentUid, -1, eRxMeds, restrictGenerateToRelVisitMedication, assignRelVisitMedicationUid2eRxOutboundUid);
        }

        public bool SubmitERx(Visit vis, System.Guid authorizingPrescriberAgentUid, int sequentialNumber, System.Collections.Generic.List<RelVisitMedication> eRxMeds, RelVisitMedication restrictGenerateToRelVisitMedication = null, bool assignRelVisitMedicationUid2eRxOutboundUid = false)
        {
            return ePrescribeUtil.SubmitERx(vis, authorizingPrescriberAgentUid, sequentialNumber, eRxMeds, assignRelVisitMedicationUid2eRxOutboundUid, restrictGenerateToRelVisitMedication);
        }

        /// <summary>
        /// ePrescribeUtil.GenerateERxMessage, which writes the medication's eRxOutbound rows; returns the
        /// transmission queued for the medication, if one was.
        /// </summary>
        public TransmissionOutbound GenerateERxMessage(RelVisitMedication rvm, System.Xml.XmlNode xmlNode, int sequentialNumberPassedIn = -1, bool assignRelVisitMedicationUid2eRxOutboundUid = false, bool IsDrFirstEPCS = false)
        {
            ePrescribeUtil.GenerateERxMessage(rvm, xmlNode, sequentialNumberPassedIn, assignRelVisitMedicationUid2eRxOutboundUid);
            return new TransmissionOutboundFactory(rvm.Context).FindFirst("ForeignObjectUid = {0}", rvm.RelVisitMedicationUid);
        }

        /// <summary>The medication's visit message (header built as SubmitERx builds it) for this medication only.</summary>
        public TransmissionOutbound GenerateERxMessage(RelVisitMedication rvm, bool assignRelVisitMedicationUid2eRxOutboundUid, string relatesToMessageID, bool IsDrFirstEPCS = false)
        {
            SubmitERx(rvm.Visit, System.Guid.Empty, null, rvm, assignRelVisitMedicationUid2eRxOutboundUid);
            return new TransmissionOutboundFactory(rvm.Context).FindFirst("ForeignObjectUid = {0}", rvm.RelVisitMedicationUid);
        }
    }
}
