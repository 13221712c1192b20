/*
 * Declares text helpers for medications. It describes a patient medication with or without
 * frequency, and builds SIG instruction text for a given maxLength with optional reduced detail,
 * notes and default-sig choices. It also builds prescription SIG text from a visit medication and
 * totals quantity from SIG details.
 */
using cyviRix.Prm.BusinessObject;
using Neo.Core;

namespace cyviRix.FrameworkBO.Interfaces
{
    public interface IDrugCommonUtility
    {
        string GetDrugDescriptionFromPatientMed(RelPatientMedication relPatientMedication, bool includeFrequency);
        string GetMedicationInstruction(MedicationSIG medicationSIG, int maxLength);
        string GetMedicationInstruction(MedicationSIG medicationSIG, int maxLength, bool reducedDetail);
        string GetMedicationInstruction(MedicationSIG medicationSIG, string notes, bool defaultSig, int maxLength, bool reducedDetail);
        string GetPrescriptionSigText(RelVisitMedication source, bool reducedDetail = false);
        /// <summary>
        /// Returns a bool and hands the total back through the out parameter, so callers check the
        /// bool before using quantity.
        /// </summary>
        bool GetTotalQuantity(IEntityObjectList<SIGDetail> list, out int quantity);
    }
}
