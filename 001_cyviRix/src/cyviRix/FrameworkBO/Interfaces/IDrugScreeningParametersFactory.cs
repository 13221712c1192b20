/*
 * Declares how DrugScreeningParameters are built for four kinds of screening: allergy, medical
 * condition, new prescription and single-medication allergy. Each kind has an overload taking an
 * optional provider Guid and an ObjectContext. Each also has another overload taking an
 * IDrugScreeningParametersFactoryCachedInputs, which bundles the context, provider Guid, practice
 * criteria, and pregnancy and lactation diagnosis lists. This lets callers screening many items
 * build those inputs once.
 */
using cyviRix.FrameworkBO.Util.RxFDB;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using System;
using System.Collections.Generic;

namespace cyviRix.FrameworkBO.Interfaces
{
    public interface IDrugScreeningParametersFactory
    {
        DrugScreeningParameters CreateForAllergyScreening(Guid? providerUid, Patient patient, Visit visit, PatientHistoryDetail patientHistoryDetail, ObjectContext objectContext);
        DrugScreeningParameters CreateForAllergyScreening(Patient patient, Visit visit, PatientHistoryDetail patientHistoryDetail, IDrugScreeningParametersFactoryCachedInputs cachedInputs);
        /// <summary>
        /// The diagnosisItem parameter is typed object, so which diagnosis record types are
        /// accepted is decided by the implementation, not the compiler.
        /// </summary>
        DrugScreeningParameters CreateForMedicalConditionScreening(Guid? providerUid, Patient patient, Visit visit, object diagnosisItem, ObjectContext objectContext);
        DrugScreeningParameters CreateForMedicalConditionScreening(Patient patient, Visit visit, object diagnosisItem, IDrugScreeningParametersFactoryCachedInputs cachedInputs);
        DrugScreeningParameters CreateForNewRx(Guid? providerUid, DrugItem newDrug, List<DrugItem> drugList, Patient patient, Visit visit, DateTime visitDate, Guid medicationSIGUid, ObjectContext objectContext);
        DrugScreeningParameters CreateForNewRx(DrugItem newDrug, List<DrugItem> drugList, Patient patient, Visit visit, DateTime visitDate, Guid medicationSIGUid, IDrugScreeningParametersFactoryCachedInputs cachedInputs);
        /// <summary>
        /// Same as the overload above, but it takes a list of medicationSigIds instead of a single
        /// medicationSIGUid.
        /// </summary>
        DrugScreeningParameters CreateForNewRx(DrugItem newDrug, List<DrugItem> drugList, Patient patient, Visit visit, DateTime visitDate, List<Guid> medicationSigIds, IDrugScreeningParametersFactoryCachedInputs cachedInputs);
        DrugScreeningParameters CreateForSingleMedicationAllergyScreening(Guid? providerUid, Patient patient, Visit visit, DrugItem newDrugItem, DateTime visitDate, ObjectContext objectContext);
        DrugScreeningParameters CreateForSingleMedicationAllergyScreening(Patient patient, Visit visit, DrugItem newDrugItem, DateTime visitDate, IDrugScreeningParametersFactoryCachedInputs cachedInputs);
    }

    /// <summary>
    /// Holds the inputs that do not depend on the item being screened, read by the cached-input
    /// overloads above.
    /// </summary>
    public interface IDrugScreeningParametersFactoryCachedInputs
    {
        /// <summary>
        /// Only LactationDiagnosisList has a setter; the other members are read-only through this
        /// interface.
        /// </summary>
        List<string> LactationDiagnosisList { get; set; }
        ObjectContext ObjectContext { get; }
        string PracticeDrugScreeningCriteria { get; }
        List<string> PregnancyDiagnosisList { get; }
        Guid? ProviderUid { get; }
    }
}
