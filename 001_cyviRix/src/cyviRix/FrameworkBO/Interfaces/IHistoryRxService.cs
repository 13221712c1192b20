/*
 * Declares the medication-history side of prescribing. It adds a history prescription from
 * sigwriter results, loads a patient's medication list, and builds the grouped, filtered history
 * view. It also reads or sets the patient-takes-no-medications flag. Mapping goes in two steps:
 * MapPatientMedication turns a RelPatientMedication into a PmlPatientMedication, and
 * MapGroupedPatientMedication turns that into an RxHistoryMedicationDto.
 */
using AppService.Core.Models.FNC.Rx;
using AppService.Core.Models.Medication;
using AppService.Core.Repositories.Medication;
using AppService.Frameworks.Validation;
using cyviRix.Prm.BusinessObject;
using Neo.Core;

namespace cyviRix.FrameworkBO.Interfaces
{
    public interface IHistoryRxService
    {
        /// <summary>
        /// skippedSigwriter records whether the sigwriter step was skipped, even though the
        /// prescription still arrives as a SigwriterResultsDto.
        /// </summary>
        CommandResult<RelPatientMedication> AddPrescription(
            ObjectContext objectContext, 
            System.Guid currentUserId, 
            ConsentParameters consentParameters, 
            Patient patient, 
            Visit visit, 
            SigwriterResultsDto prescription, 
            bool skippedSigwriter);

        /// <summary>
        /// Takes a NeoDate for the visit date, while GetPatientTakesNoMedications and GetRxHistory
        /// take the whole Visit.
        /// </summary>
        IEntityObjectList<RelPatientMedication> GetPatientMedicationList(
            ObjectContext objectContext, System.Guid patientUid, NeoDate visitDate, bool skipLoadPatientMedication);
        PatientTakesNoMedicationsDto GetPatientTakesNoMedications(ObjectContext objectContext,
            System.Guid patientId, Visit visit, bool autoSaveChanges);

        RxHistoryDto GetRxHistory(
            ObjectContext objectContext,
            System.Guid patientId,
            Visit visit,
            System.Guid filterId,
            string infoButtonBaseUrl,
            bool skipLoadPatientMedication,
            bool autoSaveChanges);
        RxHistoryMedicationDto MapGroupedPatientMedication(GroupedPatientMedicationList.PmlPatientMedication patientMedication);
        GroupedPatientMedicationList.PmlPatientMedication MapPatientMedication(
            string infoButtonBaseUrl, NeoDate visitDate, RelPatientMedication rpm);
        /// <summary>
        /// Paired with GetPatientTakesNoMedications; both take the Visit and an autoSaveChanges
        /// flag.
        /// </summary>
        void SetPatientTakesNoMedications(ObjectContext objectContext, System.Guid patientId, Visit visit,
            bool patientTakesNoMeds, bool autoSaveChanges);
        /// <summary>
        /// Takes an already loaded list, for example from GetPatientMedicationList, and returns it
        /// grouped and filtered by filterUid for the visit date.
        /// </summary>
        GroupedPatientMedicationList SortGroupFilterPatientMedicationList(
            ObjectContext objectContext,
            IEntityObjectList<RelPatientMedication> patientMedicationList,
            string infoButtonBaseUrl,
            NeoDate visitDate,
            System.Guid filterUid);
    }
}
