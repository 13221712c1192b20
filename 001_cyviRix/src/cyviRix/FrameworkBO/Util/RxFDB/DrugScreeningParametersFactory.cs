/*
 * Builds DrugScreeningParameters objects that gather a patient's current medications, drug
 * allergies and diagnoses, plus pregnancy and lactation flags, for screening a newly added
 * allergy, diagnosis or prescription. Each public Create method has two overloads: one first calls
 * CreateCachedInputs to load the practice criteria text and the lactation and pregnancy diagnosis
 * lists, and the other takes those inputs already loaded so a caller can reuse them across many
 * calls. The Create methods resolve the effective DrugScreeningCriteria through
 * GetDrugScreeningCriteria. They then fill lists through GetMedicationList, GetAllergyList and
 * GetDiagnosisList, which append into lists the caller passes in. The new-prescription paths
 * finish with SetDrugScreeningOption, which turns the criteria's checkboxes into option flags and
 * also changes the criteria object itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.Prm.BusinessObject;
using cyviRix.Prm.BusinessObject.NonEntityObjects.DrugScreening;
using Neo.Core;
using Neo.Core.Util;
using Neo.Framework;

namespace cyviRix.FrameworkBO.Util.RxFDB
{
    /// <summary>
    /// Keeps no fields and every helper is static, so one instance can serve any number of calls.
    /// </summary>
    public class DrugScreeningParametersFactory : IDrugScreeningParametersFactory
    {
        /// <summary>
        /// Loads fresh cached inputs from objectContext on every call; when screening several items
        /// in a row, the overload taking IDrugScreeningParametersFactoryCachedInputs avoids
        /// reloading practice settings and the two diagnosis lists each time.
        /// </summary>
        public DrugScreeningParameters CreateForAllergyScreening(Guid? providerUid, Patient patient, Visit visit, PatientHistoryDetail patientHistoryDetail, ObjectContext objectContext)
        {
            var cachedInputs = DrugScreeningParametersFactory.CreateCachedInputs(objectContext, providerUid);
            return this.CreateForAllergyScreening(patient, visit, patientHistoryDetail, cachedInputs);
        }

        /// <summary>
        /// Returns null, meaning no screening, in three cases: allergy screening is off in the
        /// criteria, the history detail is not a screenable allergy (no question, a
        /// no-known-allergies entry, or user-defined), or the patient has no current medications.
        /// </summary>
        public DrugScreeningParameters CreateForAllergyScreening(Patient patient, Visit visit, PatientHistoryDetail patientHistoryDetail, IDrugScreeningParametersFactoryCachedInputs cachedInputs)
        {
            // The effective criteria is resolved on every call from the cached provider id and
            // practice text, so the provider's own settings are looked up each time.
            DrugScreeningCriteria parsedDrugScreeningCriteria = DrugScreeningParametersFactory.GetDrugScreeningCriteria(cachedInputs.ObjectContext, cachedInputs.ProviderUid, cachedInputs.PracticeDrugScreeningCriteria);
            AddingDrugScreeningOption allergyAddingOption = DrugScreeningParametersFactory.GetAllergyAddingOption(parsedDrugScreeningCriteria);

            if (allergyAddingOption == AddingDrugScreeningOption.NoScreening)
            {
                return null;
            }

            // IsDrugAllergy returns null for the none markers and sets UserDefined to 1 when the
            // allergy lacks an FDB_HIC_SEQN or FDBIDType; both cases end at the check below.
            DrugAllergyItem newAllergyItem = DrugScreeningParametersFactory.IsDrugAllergy(patientHistoryDetail);

            if (newAllergyItem == null ||
                newAllergyItem.UserDefined != 0)
            {
                return null;
            }

            List<DrugItem> drugList = new List<DrugItem>();

            // With a visit, the visit's own pending medications are gathered first and patient
            // history medications are judged against the visit date; without one, only history
            // medications are gathered and judged against today.
            if (visit != null)
            {
                DrugScreeningParametersFactory.GetMedicationList(visit, drugList, Guid.Empty);
            }
            else
            {
                DrugScreeningParametersFactory.GetMedicationList(patient, drugList, Guid.Empty);
            }

            // An allergy cannot be screened without at least one current medication to check it
            // against.
            if (drugList.Count == 0)
            {
                return null;
            }

            List<DrugAllergyItem> allergyList = new List<DrugAllergyItem>();

            // For NewAdditionsOnly the allergy list holds just the new item. For All it first
            // takes every allergy in effect at this moment, including the time of day, and the new
            // item is merged in afterwards, so a matching existing entry gets the new answer
            // appended instead of being duplicated.
            if (allergyAddingOption == AddingDrugScreeningOption.All)
            {
                DrugScreeningParametersFactory.GetAllergyList(patient, allergyList, DateTime.Now);
            }

            DrugScreeningParametersFactory.AddDrugAllergyToList(allergyList, newAllergyItem);

            // Only the Allergy option is set here; SetDrugScreeningOption is not called, so
            // AllergyMatchOption, the severity filter, the color table and AgeInDays are left
            // unset by this method.
            DrugScreeningParameters parameters = new DrugScreeningParameters
            {
                DrugList = drugList,
                AllergyList = allergyList,
                IsPregnant = false,
                PatientUid = patient.PersonUid,
                DrugScreeningCriteria = parsedDrugScreeningCriteria,
                DrugScreeningOption = DrugScreeningOption.Allergy
            };

            return parameters;
        }

        public DrugScreeningParameters CreateForMedicalConditionScreening(Guid? providerUid, Patient patient, Visit visit, object diagnosisItem, ObjectContext objectContext)
        {
            IDrugScreeningParametersFactoryCachedInputs cachedInputs = DrugScreeningParametersFactory.CreateCachedInputs(objectContext, providerUid);
            return this.CreateForMedicalConditionScreening(patient, visit, diagnosisItem, cachedInputs);
        }

        /// <summary>
        /// Returns null when diagnosis screening is off, when the medical condition check is
        /// unchecked, or when there are no current medications. diagnosisItem is read only in the
        /// NewAdditionsOnly case, and only a VisitDiagnosis or PatientProblemDiagnosisHistory is
        /// used; any other object leaves the diagnosis list empty.
        /// </summary>
        public DrugScreeningParameters CreateForMedicalConditionScreening(Patient patient, Visit visit, object diagnosisItem, IDrugScreeningParametersFactoryCachedInputs cachedInputs)
        {
            DrugScreeningCriteria parsedDrugScreeningCriteria = DrugScreeningParametersFactory.GetDrugScreeningCriteria(cachedInputs.ObjectContext, cachedInputs.ProviderUid, cachedInputs.PracticeDrugScreeningCriteria);
            AddingDrugScreeningOption dxAddingOption = DrugScreeningParametersFactory.GetDxAddingOption(parsedDrugScreeningCriteria);

            // Both settings must be on: chkBoxScreenAddingDx decides whether diagnosis additions
            // are screened at all, and chkBoxMedicalCondition decides whether medical condition
            // checks are wanted.
            if (dxAddingOption == AddingDrugScreeningOption.NoScreening ||
                !parsedDrugScreeningCriteria.chkBoxMedicalCondition.Checked)
            {
                return null;
            }

            List<DrugItem> drugList = new List<DrugItem>();
            // The diagnosis helpers take these flags by ref; after their starting assignment they
            // only ever set them to true.
            bool isLactation = false;
            bool isPregnant = false;

            if (visit != null)
            {
                DrugScreeningParametersFactory.GetMedicationList(visit, drugList, Guid.Empty);
            }
            else
            {
                DrugScreeningParametersFactory.GetMedicationList(patient, drugList, Guid.Empty);
            }

            if (drugList.Count == 0)
            {
                return null;
            }

            List<DrugDiagnosisItem> diagnosisList = new List<DrugDiagnosisItem>();

            // All screens every current visit and history diagnosis; NewAdditionsOnly screens just
            // the item being added.
            if (dxAddingOption == AddingDrugScreeningOption.All)
            {
                DrugScreeningParametersFactory.GetDiagnosisList(
                    patient,
                    visit,
                    diagnosisList,
                    cachedInputs.LactationDiagnosisList,
                    cachedInputs.PregnancyDiagnosisList,
                    ref isLactation,
                    ref isPregnant);
            }
            else
            {
                // Mirrors the start of GetDiagnosisList: isLactation begins as the female flag, so
                // it is true for any female patient whether or not a lactation diagnosis is found.
                bool isFemale = DrugScreeningParametersFactory.IsFemale(patient);
                isLactation = isFemale;
                DrugScreeningParametersFactory.ProcessDiagnosisItem(
                    diagnosisItem,
                    isFemale,
                    diagnosisList,
                    cachedInputs.LactationDiagnosisList,
                    cachedInputs.PregnancyDiagnosisList,
                    ref isLactation,
                    ref isPregnant);
            }

            DrugScreeningParameters parameters = new DrugScreeningParameters()
            {
                DrugList = drugList,
                DrugScreeningCriteria = parsedDrugScreeningCriteria,
                DrugScreeningOption = DrugScreeningOption.MedicalCondition,
                DiagnosisList = diagnosisList,
                IsLactation = isLactation,
                IsPregnant = isPregnant,
                PatientUid = patient.PersonUid
            };

            // Pregnancy is combined with MedicalCondition only when a pregnancy diagnosis was
            // found; for example, a female patient with an active "PREGNANCY" diagnosis gives
            // MedicalCondition | Pregnancy.
            if (isPregnant)
            {
                parameters.DrugScreeningOption |= DrugScreeningOption.Pregnancy;
            }

            return parameters;
        }

        /// <summary>
        /// Loads cached inputs on each call, then delegates to the single-id overload.
        /// </summary>
        public DrugScreeningParameters CreateForNewRx(Guid? providerUid, DrugItem newDrug, List<DrugItem> drugList, Patient patient, Visit visit, DateTime visitDate, Guid medicationSIGUid, ObjectContext objectContext)
        {
            IDrugScreeningParametersFactoryCachedInputs cachedInputs = DrugScreeningParametersFactory.CreateCachedInputs(objectContext, providerUid);
            return this.CreateForNewRx(newDrug, drugList, patient, visit, visitDate, medicationSIGUid, cachedInputs);
        }

        /// <summary>
        /// Wraps the one SIG id in a list so both overloads share the list-based path.
        /// </summary>
        public DrugScreeningParameters CreateForNewRx(DrugItem newDrug, List<DrugItem> drugList, Patient patient, Visit visit, DateTime visitDate, Guid medicationSIGUid, IDrugScreeningParametersFactoryCachedInputs cachedInputs)
        {
            List<Guid> medicationSigIds = new List<Guid> { medicationSIGUid };
            return this.CreateForNewRx(newDrug, drugList, patient, visit, visitDate, medicationSigIds, cachedInputs);
        }

        /// <summary>
        /// Unlike the allergy and diagnosis methods, this never returns null: it always gathers
        /// diagnoses, allergies in effect on visitDate and current medications, then sets every
        /// option from the criteria. A caller-supplied drugList is appended to, not replaced, so
        /// that list object also receives the gathered medications. Medications whose
        /// MedicationSIGUid is in medicationSigIds are left out of the gathered list.
        /// </summary>
        public DrugScreeningParameters CreateForNewRx(DrugItem newDrug, List<DrugItem> drugList, Patient patient, Visit visit, DateTime visitDate, List<Guid> medicationSigIds, IDrugScreeningParametersFactoryCachedInputs cachedInputs)
        {
            List<DrugAllergyItem> allergyList = new List<DrugAllergyItem>();
            List<DrugDiagnosisItem> diagnosisList = new List<DrugDiagnosisItem>();
            bool isLactation = false;
            bool isPregnant = false;

            if (drugList == null)
            {
                drugList = new List<DrugItem>();
            }

            if (medicationSigIds == null)
            {
                medicationSigIds = new List<Guid>();
            }

            // Diagnoses are judged on the visit's date when a visit is given and on today
            // otherwise, while allergies use visitDate as passed; the two dates can differ when no
            // visit is given.
            DrugScreeningParametersFactory.GetDiagnosisList(patient, visit, diagnosisList, cachedInputs.LactationDiagnosisList, cachedInputs.PregnancyDiagnosisList, ref isLactation, ref isPregnant);
            // Allergies are listed with repeats merged by drug name and FDB_HIC_SEQN.
            DrugScreeningParametersFactory.GetAllergyList(patient, allergyList, visitDate);

            if (visit != null)
            {
                // These guids are used to ensure that all medications for this visit are
                // passed to FDB except for the medications associated with these guids.
                DrugScreeningParametersFactory.GetMedicationList(visit, drugList, medicationSigIds);
            }
            else
            {
                // Without a visit, the patient history medications are judged against today's
                // date, not visitDate.
                DrugScreeningParametersFactory.GetMedicationList(patient, drugList, medicationSigIds);
            }

            DrugScreeningCriteria parsedDrugScreeningCriteria = DrugScreeningParametersFactory.GetDrugScreeningCriteria(cachedInputs.ObjectContext, cachedInputs.ProviderUid, cachedInputs.PracticeDrugScreeningCriteria);

            // AgeInDays must be set here, before SetDrugScreeningOption runs, because its
            // geriatric check compares against it.
            DrugScreeningParameters parameters = new DrugScreeningParameters
            {
                NewDrugItem = newDrug,
                AllergyList = allergyList,
                DrugList = drugList,
                DiagnosisList = diagnosisList,
                IsLactation = isLactation,
                IsPregnant = isPregnant,
                PatientUid = patient.PersonUid,
                AgeInDays = patient.Person.AgeInDays,
                DrugScreeningCriteria = parsedDrugScreeningCriteria
            };
            // Replaces DrugScreeningOption and AllergyMatchOption, and may clear chkBoxAllergies
            // on the same criteria object just stored in DrugScreeningCriteria.
            DrugScreeningParametersFactory.SetDrugScreeningOption(parsedDrugScreeningCriteria, parameters);

            return parameters;
        }

        public DrugScreeningParameters CreateForSingleMedicationAllergyScreening(Guid? providerUid, Patient patient, Visit visit, DrugItem newDrugItem, DateTime visitDate, ObjectContext objectContext)
        {
            IDrugScreeningParametersFactoryCachedInputs cachedInputs = DrugScreeningParametersFactory.CreateCachedInputs(objectContext, providerUid);
            return this.CreateForSingleMedicationAllergyScreening(patient, visit, newDrugItem, visitDate, cachedInputs);
        }

        /// <summary>
        /// Gathers the same data as CreateForNewRx except that no medication is excluded and the
        /// drug list always starts empty; every option is still taken from the criteria, not only
        /// the allergy ones.
        /// </summary>
        public DrugScreeningParameters CreateForSingleMedicationAllergyScreening(Patient patient, Visit visit, DrugItem newDrugItem, DateTime visitDate, IDrugScreeningParametersFactoryCachedInputs cachedInputs)
        {
            List<DrugItem> drugList = new List<DrugItem>();
            List<DrugAllergyItem> allergyList = new List<DrugAllergyItem>();
            List<DrugDiagnosisItem> diagnosisList = new List<DrugDiagnosisItem>();
            bool isLactation = false;
            bool isPregnant = false;

            DrugScreeningParametersFactory.GetDiagnosisList(patient, visit, diagnosisList, cachedInputs.LactationDiagnosisList, cachedInputs.PregnancyDiagnosisList, ref isLactation, ref isPregnant);
            DrugScreeningParametersFactory.GetAllergyList(patient, allergyList, visitDate);

            if (visit != null)
            {
                DrugScreeningParametersFactory.GetMedicationList(visit, drugList, Guid.Empty);
            }
            else
            {
                DrugScreeningParametersFactory.GetMedicationList(patient, drugList, Guid.Empty);
            }

            DrugScreeningCriteria parsedDrugScreeningCriteria = DrugScreeningParametersFactory.GetDrugScreeningCriteria(cachedInputs.ObjectContext, cachedInputs.ProviderUid, cachedInputs.PracticeDrugScreeningCriteria);
            DrugScreeningParameters parameters = new DrugScreeningParameters
            {
                NewDrugItem = newDrugItem,
                AllergyList = allergyList,
                DrugList = drugList,
                DiagnosisList = diagnosisList,
                IsLactation = isLactation,
                IsPregnant = isPregnant,
                PatientUid = patient.PersonUid,
                AgeInDays = patient.Person.AgeInDays,
                DrugScreeningCriteria = parsedDrugScreeningCriteria
            };

            DrugScreeningParametersFactory.SetDrugScreeningOption(parsedDrugScreeningCriteria, parameters);
            return parameters;
        }

        /// <summary>
        /// Adds one diagnosis unless neither code is present or an item already in the list shares
        /// a non-empty ICD9 or ICD10 code. For example, with an item holding ICD9 "A" in the list,
        /// adding ICD9 "A" with any ICD10 returns without change, while ICD9 "B" with an ICD10
        /// matching no item is appended.
        /// </summary>
        public static void AddDiagnosisToList(string icd9Code, string icd10Code, string shortDescription, string longDescription, List<DrugDiagnosisItem> listDiagnosis)
        {
            if (!string.IsNullOrEmpty(icd9Code) || !string.IsNullOrEmpty(icd10Code))
            {
                foreach (DrugDiagnosisItem item in listDiagnosis)
                {
                    // An empty code never counts as a match, so two items that both lack an ICD9
                    // code are not treated as duplicates on that basis.
                    if (!string.IsNullOrEmpty(icd9Code) &&
                        icd9Code == item.ICD9Code)
                    {
                        return;
                    }
                    else if (!string.IsNullOrEmpty(icd10Code) &&
                            icd10Code == item.ICD10Code)
                    {
                        return;
                    }
                }
                listDiagnosis.Add(new DrugDiagnosisItem(icd9Code, icd10Code, shortDescription, longDescription));
            }
        }

        /// <summary>
        /// Merges rather than duplicates: an allergy with the same DrugName and FDB_HIC_SEQN as a
        /// listed one has its Answer appended to that entry, so an existing answer "Rash" plus a
        /// new "Hives" becomes "Rash, Hives". The listed object is changed in place and only the
        /// first match is merged.
        /// </summary>
        public static void AddDrugAllergyToList(List<DrugAllergyItem> listAllergy, DrugAllergyItem drugAllergyItem)
        {
            // Lets callers pass IsDrugAllergy's result straight in, which is null for details that
            // are not allergies.
            if (drugAllergyItem == null)
            {
                return;
            }

            bool added = false;

            for (int i = 0; i < listAllergy.Count; i++)
            {
                if (listAllergy[i].DrugName == drugAllergyItem.DrugName &&
                    listAllergy[i].FDB_HIC_SEQN == drugAllergyItem.FDB_HIC_SEQN)
                {
                    listAllergy[i].Answer = listAllergy[i].Answer + ", " + drugAllergyItem.Answer;
                    added = true;
                    break;
                }
            }

            if (!added)
            {
                listAllergy.Add(drugAllergyItem);
            }
        }

        /// <summary>
        /// Loads the three context-wide inputs together and keeps the context and provider id
        /// alongside them, so GetDrugScreeningCriteria can still look up the provider later.
        /// </summary>
        public static IDrugScreeningParametersFactoryCachedInputs CreateCachedInputs(ObjectContext objectContext, Guid? providerUid)
        {
            var practiceDrugScreeningCriteria = GetPracticeDrugScreeningCriteria(objectContext);
            var lactationDiagnosisList = cyviRix.Prm.BusinessObject.GenericDiagnosis.GetLactationDiagnosisList(objectContext);
            var pregnancyDiagnosisList = cyviRix.Prm.BusinessObject.GenericDiagnosis.GetPregnancyDiagnosisList(objectContext);

            return new DrugScreeningParametersFactoryCachedInputs()
            {
                LactationDiagnosisList = lactationDiagnosisList,
                ObjectContext = objectContext,
                PracticeDrugScreeningCriteria = practiceDrugScreeningCriteria,
                PregnancyDiagnosisList = pregnancyDiagnosisList,
                ProviderUid = providerUid
            };
        }

        /// <summary>
        /// Maps the two allergy settings to one option: an unchecked chkBoxScreenAddingAllergy
        /// gives NoScreening, otherwise radioNewAllergyOnly chooses NewAdditionsOnly over All.
        /// </summary>
        public static AddingDrugScreeningOption GetAllergyAddingOption(DrugScreeningCriteria parsedDrugScreeningCriteria)
        {
            AddingDrugScreeningOption addingOption = AddingDrugScreeningOption.NoScreening;

            if (parsedDrugScreeningCriteria.chkBoxScreenAddingAllergy.Checked)
            {
                addingOption = parsedDrugScreeningCriteria.radioNewAllergyOnly.Checked ? AddingDrugScreeningOption.NewAdditionsOnly : AddingDrugScreeningOption.All;
            }

            return addingOption;
        }

        /// <summary>
        /// Appends every allergy from drug allergy history rows in effect on visitDate, meaning
        /// ActiveDate on or before it and InactiveDate null or after it. Each detail goes through
        /// IsDrugAllergy and AddDrugAllergyToList, so none markers are dropped and repeats are
        /// merged.
        /// </summary>
        public static void GetAllergyList(Patient patient, List<DrugAllergyItem> listAllergy, DateTime visitDate)
        {
            PatientHistoryRelation patientHistoryPatient;
            IEntityObjectList<PatientHistory> relPatientHistories;

            patientHistoryPatient = patient.PatientHistoryPatient;
            relPatientHistories = patientHistoryPatient.Find("HistoryGroupUid = {0} and ActiveDate <= {1} and (InactiveDate = {2} or InactiveDate > {3})", new object[] { SystemGuid.HistoryGroupDrugAllergy, visitDate, null, visitDate });

            if (relPatientHistories != null)
            {
                foreach (PatientHistory relPatientHistory in relPatientHistories)
                {
                    foreach (PatientHistoryDetail item in relPatientHistory.PatientHistoryDetailPatientHistory)
                    {
                        DrugScreeningParametersFactory.AddDrugAllergyToList(listAllergy, DrugScreeningParametersFactory.IsDrugAllergy(item));
                    }
                }
            }
        }

        /// <summary>
        /// Fills listDiagnosis from the visit's diagnoses and then from the patient's current
        /// problem and diagnosis history, and raises isLactation or isPregnant when any entry
        /// qualifies. isLactation is first reset to the female flag, overwriting whatever the
        /// caller passed, while isPregnant keeps its incoming value.
        /// </summary>
        public static void GetDiagnosisList(Patient patient, Visit visit, List<DrugDiagnosisItem> listDiagnosis, List<string> lactationDiagnosisList, List<string> pregnancyDiagnosisList, ref bool isLactation, ref bool isPregnant)
        {
            bool isFemale = DrugScreeningParametersFactory.IsFemale(patient);

            isLactation = isFemale;

            // A visit without a diagnosis relation goes straight to the history query.
            if (visit != null &&
                visit.VisitDiagnosisVisit != null)
            {
                // The ObjectContextUnloadType scope for ListDiagnosis lasts only for the visit
                // diagnosis loop and is disposed before the history query runs.
                using (new ObjectContextUnloadType(visit.Context, typeof(ListDiagnosis)))
                {
                    foreach (VisitDiagnosis vd in visit.VisitDiagnosisVisit)
                    {
                        DrugScreeningParametersFactory.ProcessDiagnosisItem(
                            vd,
                            isFemale,
                            listDiagnosis,
                            lactationDiagnosisList,
                            pregnancyDiagnosisList,
                            ref isLactation,
                            ref isPregnant);
                    }
                }
            }

            // History entries are judged on the visit's calendar date, or on today's date when
            // there is no visit; the time of day is dropped.
            DateTime activeDate = DateTime.Now.Date;

            if (visit != null)
            {
                activeDate = visit.VisitDate.DateTime.Date;
            }

            // Only current history rows are kept, with ActiveDate on or before activeDate and
            // InactiveDate missing or after it.
            IEntityObjectList<PatientProblemDiagnosisHistory> diagnosisHistoryList = patient.PatientProblemDiagnosisHistoryPatient.Find("ActiveDate <= {0} and IsCurrentHistoryRow = 1 and (InactiveDate = {1} or InactiveDate > {2})", new object[] { activeDate, null, activeDate });

            foreach (PatientProblemDiagnosisHistory sfh in diagnosisHistoryList)
            {
                // IsActive is tested as well as the date filter, so an inactive entry is skipped
                // even inside its date range.
                if (!sfh.IsActive)
                {
                    continue;
                }

                // Patient problems only affect the pregnancy and lactation flags and are never
                // added to listDiagnosis; other history entries go through ProcessDiagnosisItem,
                // which both lists them and sets the flags.
                if (sfh.IsPatientProblem)
                {
                    if (DrugScreeningParametersFactory.IsLactationDiagnosis(isFemale, sfh.Name, sfh.Code9, lactationDiagnosisList))
                    {
                        isLactation = true;
                    }

                    if (DrugScreeningParametersFactory.IsPregnancyDiagnosis(isFemale, sfh.Name, sfh.Code9, pregnancyDiagnosisList))
                    {
                        isPregnant = true;
                    }
                    continue;
                }
                else
                {
                    DrugScreeningParametersFactory.ProcessDiagnosisItem(
                        sfh,
                        isFemale,
                        listDiagnosis,
                        lactationDiagnosisList,
                        pregnancyDiagnosisList,
                        ref isLactation,
                        ref isPregnant);
                }
            }
        }

        /// <summary>
        /// Provider settings win unless they are missing or say to use the practice settings. With
        /// no provider id, an empty id, no matching Provider or a null DrugScreeningCriteria
        /// column, the practice text is parsed instead, and a null practice text is parsed as an
        /// empty string.
        /// </summary>
        public static DrugScreeningCriteria GetDrugScreeningCriteria(ObjectContext objectContext, Guid? providerUid, string practiceDrugScreeningCriteria)
        {
            DrugScreeningCriteria parsedDrugScreeningCriteria = null;

            if (providerUid.HasValue &&
                providerUid.Value != Guid.Empty)
            {
                ProviderFactory providerFactory = new ProviderFactory(objectContext);
                IEntityObjectList<Provider> providerList = providerFactory.Find("PersonUid", new object[] { providerUid.Value });
                // The provider is looked up by PersonUid, and only the first match is used.
                Provider currentProvider = providerList.Count > 0 ? providerList[0] : null;

                if (currentProvider != null &&
                    !currentProvider.IsDBNullValue("DrugScreeningCriteria"))
                {
                    parsedDrugScreeningCriteria = new DrugScreeningCriteria(currentProvider.DrugScreeningCriteria);
                }
            }

            // The provider's criteria is discarded here when its chkBoxUsePracticeSettings is
            // checked, so none of its other settings apply.
            if (parsedDrugScreeningCriteria == null ||
                parsedDrugScreeningCriteria.chkBoxUsePracticeSettings.Checked)
            {
                parsedDrugScreeningCriteria = new DrugScreeningCriteria(practiceDrugScreeningCriteria ?? String.Empty);
            }

            return parsedDrugScreeningCriteria;
        }

        /// <summary>
        /// Follows the same mapping as GetAllergyAddingOption, using chkBoxScreenAddingDx and
        /// radioNewDxOnly.
        /// </summary>
        public static AddingDrugScreeningOption GetDxAddingOption(DrugScreeningCriteria parsedDrugScreeningCriteria)
        {
            AddingDrugScreeningOption addingOption = AddingDrugScreeningOption.NoScreening;

            if (parsedDrugScreeningCriteria.chkBoxScreenAddingDx.Checked)
            {
                addingOption = parsedDrugScreeningCriteria.radioNewDxOnly.Checked ? AddingDrugScreeningOption.NewAdditionsOnly : AddingDrugScreeningOption.All;
            }

            return addingOption;
        }

        /// <summary>
        /// Used for patient drug screen.. the list contains all drugs the patient is currently on.
        /// </summary>
        /// <param name="patient"></param>
        /// <param name="listDrug"></param>
        /// <param name="medicationSIGUid"></param>
        public static void GetMedicationList(Patient patient, List<DrugItem> listDrug, Guid medicationSIGUid)
        {
            // Wraps the single id so the list overload does the work with today's date.
            List<Guid> medicationSigUids = new List<Guid>() { medicationSIGUid };

            DrugScreeningParametersFactory.GetMedicationList(patient, listDrug, medicationSigUids);
        }

        /// <summary>
        /// Used for visit drug screen. The list contains all active drugs for the patient (including PH), and all new active prescriptions on the visit form.
        /// </summary>
        /// <param name="visit"></param>
        /// <param name="listDrug"></param>
        /// <param name="medicationSIGUid"></param>
        public static void GetMedicationList(Visit visit, List<DrugItem> listDrug, Guid medicationSIGUid)
        {
            // This guid is used to ensure that all medications for this visit are
            // passed to FDB except for the medication associated with this guid.
            List<Guid> medicationSigUids = new List<Guid>() { medicationSIGUid };
            // The list overload then judges history medications on the visit's date rather than
            // today.
            DrugScreeningParametersFactory.GetMedicationList(visit, listDrug, medicationSigUids);
        }

        /// <summary>
        /// Used for patient drug screening.. the list contains all drugs the patient is currently on.
        /// </summary>
        /// <param name="patient"></param>
        /// <param name="listDrug"></param>
        /// <param name="medicationSigUids"></param>
        public static void GetMedicationList(Patient patient, List<DrugItem> listDrug, List<Guid> medicationSigUids)
        {
            // Using the date alone means an InactiveDate later today is still after visitDate, so
            // that medication is not skipped by the inactive check.
            DateTime visitDate = DateTime.Now.Date;

            DrugScreeningParametersFactory.GetPatientHistoryMedicationList(patient, listDrug, medicationSigUids, visitDate);
        }

        /// <summary>
        /// Used for visit drug screening. The list contains all active drugs for the patient (including PH), and all new active prescriptions on the visit form.
        /// </summary>
        /// <param name="visit"></param>
        /// <param name="listDrug"></param>
        /// <param name="medicationSigUids"></param>
        public static void GetMedicationList(Visit visit, List<DrugItem> listDrug, List<Guid> medicationSigUids)
        {
            Patient patient = visit.Patient;
            DateTime visitDate = visit.VisitDate.DateTime.Date;

            // Visit medications come first in listDrug, followed by patient history ones; both
            // skip the ids in medicationSigUids.
            DrugScreeningParametersFactory.GetVisitMedicationList(visit, listDrug, medicationSigUids);
            DrugScreeningParametersFactory.GetPatientHistoryMedicationList(patient, listDrug, medicationSigUids, visitDate);
        }

        /// <summary>
        /// Used for patient or visit drug screening. The list contains the active drugs for the patient (only includes PH).
        /// </summary>
        /// <param name="patient"></param>
        /// <param name="listDrug"></param>
        /// <param name="medictaionSIGUid"></param>
        /// <param name="visitDate"></param>
        /// <param name="onlyAdds">ONLY NEEDS TO BE USED BY PATIENT DRUG SCREENING</param>
        public static void GetPatientHistoryMedicationList(Patient patient, List<DrugItem> listDrug, Guid medictaionSIGUid, DateTime visitDate, bool onlyAdds = false)
        {
            // Wraps the single id; onlyAdds is passed through unchanged.
            List<Guid> medicationSigUids = new List<Guid>() { medictaionSIGUid };
            DrugScreeningParametersFactory.GetPatientHistoryMedicationList(patient, listDrug, medicationSigUids, visitDate, onlyAdds);
        }

        /// <summary>
        /// Used for patient or visit drug screening. The list contains the active drugs for the patient (only includes PH).
        /// </summary>
        /// <param name="patient"></param>
        /// <param name="listDrug"></param>
        /// <param name="medicationSigUids"></param>
        /// <param name="visitDate"></param>
        /// <param name="onlyAdds">ONLY NEEDS TO BE USED BY PATIENT DRUG SCREENING</param>
        public static void GetPatientHistoryMedicationList(Patient patient, List<DrugItem> listDrug, List<Guid> medicationSigUids, DateTime visitDate, bool onlyAdds = false)
        {
            // Runs the named query for this patient through the context before
            // RelPatientMedicationPatient is read below.
            patient.Context.GetObjects("LoadMedicationsFromPatientForDrugScreening", new object[] {
                "@patientUid", patient.PersonUid
            });

            DrugHistoryListSortCompare sortCompare = new DrugHistoryListSortCompare();
            // The sort order matters, because the duplicate check further down compares each
            // entry's description only with that of the previous entry reaching it.
            IEntityObjectList<RelPatientMedication> relPatientMedications = patient.RelPatientMedicationPatient.GetSortedList(sortCompare);

            if (relPatientMedications != null)
            {
                // Holds the description of the last entry that reached the duplicate check; it
                // starts empty, so a leading entry with an empty description is not checked or
                // added.
                string currentDrugComponent = string.Empty;

                foreach (RelPatientMedication relPatientMedication in relPatientMedications)
                {
                    // Excluded SIG ids are skipped before any other test, so they never become
                    // currentDrugComponent.
                    if (medicationSigUids != null &&
                        medicationSigUids.Contains(relPatientMedication.MedicationSIGUid))
                    {
                        continue;
                    }

                    // An InactiveDate equal to visitDate already counts as ended.
                    if (relPatientMedication.InactiveDate != null &&
                        relPatientMedication.InactiveDate <= visitDate)
                    {
                        continue;
                    }

                    // Chek for deleted
                    if (relPatientMedication.IsDeletedDrug())
                    {
                        continue;
                    }

                    // onlyAdds keeps only rows in the DataRowState.Added state, that is, rows
                    // added since changes were last accepted.
                    if (onlyAdds)
                    {
                        if (relPatientMedication.Row.RowState != System.Data.DataRowState.Added)
                        {
                            continue;
                        }
                    }

                    // A linked visit medication whose row is detached or deleted, or which is
                    // flagged IsDelete, removes the patient medication from screening as well; the
                    // ObjectContextUnloadType scope for RelVisitMedication covers only these
                    // checks.
                    using (new ObjectContextUnloadType(relPatientMedication.Context, typeof(RelVisitMedication)))
                    {
                        if (relPatientMedication.RelVisitMedication != null)
                        {
                            if (relPatientMedication.RelVisitMedication.Row.RowState == System.Data.DataRowState.Detached ||
                                relPatientMedication.RelVisitMedication.Row.RowState == System.Data.DataRowState.Deleted)
                            {
                                continue;
                            }

                            if (relPatientMedication.RelVisitMedication.IsDelete)
                            {
                                continue;
                            }
                        }
                    }

                    // Entries without any SIG detail are dropped without notice.
                    if (relPatientMedication.MedicationSIG.SIGDetailMedicationSIG.Count > 0)
                    {
                        // The description comes from the first SIG detail; when that is empty, the
                        // trimmed FullTextSIG is used instead.
                        string currentDrug = DrugHistoryListSortCompare.DrugDescription(relPatientMedication.MedicationSIG.SIGDetailMedicationSIG[0], false);

                        if (string.IsNullOrEmpty(currentDrug) &&
                            !relPatientMedication.MedicationSIG.IsDBNullValue("FullTextSIG"))
                        {
                            currentDrug = relPatientMedication.MedicationSIG.FullTextSIG.Trim();
                        }

                        bool isMedicationActive = false;

                        // Only the first of consecutive entries with the same description is
                        // tested with IsActiveDrug; later ones leave isMedicationActive false and
                        // are not added. For sorted entries A, A, B, the second A is skipped even
                        // when the first A was inactive, and B is tested.
                        if (!string.Equals(currentDrug, currentDrugComponent))
                        {
                            currentDrugComponent = currentDrug;
                            isMedicationActive = relPatientMedication.IsActiveDrug(visitDate);
                        }

                        if (isMedicationActive)
                        {
                            // Built from the patient medication record, whereas visit medications
                            // use the MedicationSIG constructor.
                            DrugItem drugItem = new DrugItem(relPatientMedication);
                            listDrug.Add(drugItem);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reads PracticeSettings with false as its second argument; a null DrugScreeningCriteria
        /// becomes an empty string, which GetDrugScreeningCriteria then parses.
        /// </summary>
        public static string GetPracticeDrugScreeningCriteria(ObjectContext objectContext)
        {
            PracticeSettings practiceSettings = PracticeSettings.GetPracticeSettings(objectContext, false);
            string practiceDrugScreeningCriteria = practiceSettings.DrugScreeningCriteria ?? String.Empty;

            return practiceDrugScreeningCriteria;
        }

        /// <summary>
        /// Builds an RTF color table from the foreground colors of twelve criteria checkboxes. The
        /// leading semicolon leaves entry 0 as the RTF default color, so chkBoxDrugToDrug gets
        /// index 1 and chkBoxWarnFDB index 12; reordering these lines changes which index each
        /// color has.
        /// </summary>
        private static string GetRTFColorTable(DrugScreeningCriteria criteria)
        {
            string colorTable = "{\\colortbl;";

            colorTable += GetRTFColorValues(criteria.chkBoxDrugToDrug.ForeColor);
            colorTable += GetRTFColorValues(criteria.chkBoxDuplicateTherapy.ForeColor);
            colorTable += GetRTFColorValues(criteria.chkBoxAllergies.ForeColor);
            colorTable += GetRTFColorValues(criteria.chkBoxDuplicateIngredient.ForeColor);
            colorTable += GetRTFColorValues(criteria.chkBoxPregnancy.ForeColor);
            colorTable += GetRTFColorValues(criteria.chkBoxMedicalCondition.ForeColor);
            colorTable += GetRTFColorValues(criteria.chkBoxPediatric.ForeColor);
            colorTable += GetRTFColorValues(criteria.chkBoxLactation.ForeColor);
            colorTable += GetRTFColorValues(criteria.chkBoxGeriatric.ForeColor);
            colorTable += GetRTFColorValues(criteria.chkBoxCustomDrugAllergy.ForeColor);
            colorTable += GetRTFColorValues(criteria.chkBoxUserDefinedDrug.ForeColor);
            colorTable += GetRTFColorValues(criteria.chkBoxWarnFDB.ForeColor);
            colorTable += "}";

            return colorTable;
        }

        /// <summary>
        /// Formats one RTF color entry from the color's byte components; for example R 255, G 0, B
        /// 0 gives \red255\green0\blue0;.
        /// </summary>
        private static string GetRTFColorValues(System.Drawing.Color color)
        {
            return "\\red" + color.R.ToString() + "\\green" + color.G.ToString() + "\\blue" + color.B.ToString() + ";";
        }

        /// <summary>
        /// Appends the visit's pending prescriptions: entries flagged IsDelete or ReadyToPrescribe,
        /// SIGs that are administered or revised, and excluded SIG ids are all skipped. A null
        /// visit adds nothing.
        /// </summary>
        public static void GetVisitMedicationList(Visit visit, List<DrugItem> listDrug, List<Guid> medicationSigUids)
        {
            if (visit != null)
            {
                foreach (RelVisitMedication rvm in visit.RelVisitMedicationVisit)
                {
                    if (rvm.IsDelete ||
                        rvm.ReadyToPrescribe ||
                        rvm.MedicationSIG.IsAdministered ||
                        rvm.MedicationSIG.IsRevised)
                    {
                        continue;
                    }

                    MedicationSIG medicationSig = rvm.MedicationSIG;

                    if (medicationSigUids != null &&
                        medicationSigUids.Contains(medicationSig.MedicationSIGUid))
                    {
                        continue;
                    }

                    DrugItem drugItem = new DrugItem(medicationSig);
                    listDrug.Add(drugItem);
                }
            }
        }

        /// <summary>
        /// Turns a history detail into a DrugAllergyItem, or returns null when it has no question,
        /// an empty question name, or a name equal, ignoring case, to "**NONE", "* NO KNOWN DRUG
        /// ALLERGIES" or that text without the space after the asterisk.
        /// </summary>
        public static DrugAllergyItem IsDrugAllergy(PatientHistoryDetail patientHistoryDetail)
        {
            const string kNONE = "**NONE";
            const string kDrugAllergyNoKnown = "* NO KNOWN DRUG ALLERGIES";
            string spaceLessDrugAllergyNoKnown = kDrugAllergyNoKnown.Replace("* ", "*");

            if (patientHistoryDetail.QuestionUid == Guid.Empty || String.IsNullOrEmpty(patientHistoryDetail.Question.Name))
            {
                return null;
            }

            if (patientHistoryDetail.Question.Name.ToLower() == kNONE.ToLower() ||
                patientHistoryDetail.Question.Name.ToLower() == kDrugAllergyNoKnown.ToLower() ||
                patientHistoryDetail.Question.Name.ToLower() == spaceLessDrugAllergyNoKnown.ToLower())
            {
                return null;
            }
            else
            {
                DrugAllergyItem newAllergyItem = new DrugAllergyItem();

                newAllergyItem.DrugName = patientHistoryDetail.Question.Name;
                newAllergyItem.FDBIDType = patientHistoryDetail.Question.FDBIDType;

                // FDB_HIC_SEQN is copied only when the column has a value; otherwise it keeps the
                // item's initial value and the check below decides UserDefined.
                if (!patientHistoryDetail.Question.IsDBNullValue("FDB_HIC_SEQN"))
                {
                    newAllergyItem.FDB_HIC_SEQN = patientHistoryDetail.Question.FDB_HIC_SEQN;
                }

                newAllergyItem.Answer = patientHistoryDetail.AnswerName;

                // A non-positive FDB_HIC_SEQN or an empty FDBIDType marks the allergy as
                // user-defined, which CreateForAllergyScreening then declines to screen.
                if (newAllergyItem.FDB_HIC_SEQN <= 0 ||
                    String.IsNullOrEmpty(newAllergyItem.FDBIDType))
                {
                    newAllergyItem.UserDefined = 1;
                }

                return newAllergyItem;
            }
        }

        /// <summary>
        /// Female when the gender name equals "female" or the ANSI code starts with "f", both
        /// ignoring case; a person with no GenderUid counts as not female.
        /// </summary>
        public static bool IsFemale(Patient patient)
        {
            if (!patient.Person.IsDBNullValue("GenderUid"))
            {
                if ((!patient.Person.Gender.IsDBNullValue("Name") && patient.Person.Gender.Name.ToLower() == "female") ||
                    (!patient.Person.Gender.IsDBNullValue("ANSICode") && patient.Person.Gender.ANSICode.ToLower().Substring(0, 1) == "f"))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Always false for a patient who is not female. Otherwise true when the description is
        /// "LACTATING MOTHER" ignoring case, or when any entry in lactationDiagnosisList contains
        /// diagnosisCode9 as a substring; for example, an entry "A, B" matches code "B".
        /// </summary>
        public static bool IsLactationDiagnosis(bool isFemale, string diagnosisDescription, string diagnosisCode9, List<string> lactationDiagnosisList)
        {
            if (!isFemale)
            {
                return false;
            }

            // Holds the upper-cased description; a null description stays null and matches nothing
            // below.
            string lowerCaseDescription = diagnosisDescription?.ToUpper();

            if (lowerCaseDescription == "LACTATING MOTHER")
            {
                return true;
            }

            // An empty code skips the list test, since every string contains the empty string and
            // any non-empty list would match.
            if (lactationDiagnosisList != null &&
                !string.IsNullOrEmpty(diagnosisCode9) &&
                lactationDiagnosisList.Any(x => x.Contains(diagnosisCode9)))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Applies the same rules as IsLactationDiagnosis, with three pregnancy descriptions each
        /// accepted with or without a leading "**", and pregnancyDiagnosisList for the code test.
        /// </summary>
        public static bool IsPregnancyDiagnosis(bool isFemale, string diagnosisDescription, string diagnosisCode9, List<string> pregnancyDiagnosisList)
        {
            if (!isFemale)
            {
                return false;
            }

            string lowerCaseDescription = diagnosisDescription?.ToUpper();

            if (lowerCaseDescription == "**PREGNANCY" ||
                lowerCaseDescription == "PREGNANCY" ||
                lowerCaseDescription == "**GESTATIONAL DIABETES" ||
                lowerCaseDescription == "**PLACENTA PREVIA" ||
                lowerCaseDescription == "GESTATIONAL DIABETES" ||
                lowerCaseDescription == "PLACENTA PREVIA")
            {
                return true;
            }

            // As in the lactation test, an empty code would match every entry, so it skips the
            // list test.
            if (pregnancyDiagnosisList != null &&
                !string.IsNullOrEmpty(diagnosisCode9) &&
                pregnancyDiagnosisList.Any(x => x.Contains(diagnosisCode9)))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Dispatches on the runtime type; anything other than a VisitDiagnosis or
        /// PatientProblemDiagnosisHistory, null included, is ignored.
        /// </summary>
        public static void ProcessDiagnosisItem(object diagnosisItem, bool isFemale, List<DrugDiagnosisItem> listDiagnosis, List<string> lactationDiagnosisList, List<string> pregnancyDiagnosisList, ref bool isLactation, ref bool isPregnant)
        {
            if (diagnosisItem is VisitDiagnosis vd)
            {
                // The list entry uses the visit diagnosis's own codes and description, while the
                // flags below read the linked Diagnosis record.
                AddDiagnosisToList(vd.Code9, vd.Code10, vd.CodeDescription, vd.CodeDescription, listDiagnosis);

                if (IsLactationDiagnosis(isFemale, vd.Diagnosis.CodeDescription, vd.Diagnosis.Code9, lactationDiagnosisList))
                {
                    isLactation = true;
                }

                if (IsPregnancyDiagnosis(isFemale, vd.Diagnosis.CodeDescription, vd.Diagnosis.Code9, pregnancyDiagnosisList))
                {
                    isPregnant = true;
                }
            }
            else if (diagnosisItem is PatientProblemDiagnosisHistory sfh)
            {
                // History entries with any InactiveDate are ignored here, even those that
                // GetDiagnosisList's query admits because the date falls after activeDate.
                if (!sfh.InactiveDate.HasValue)
                {
                    if (!String.IsNullOrEmpty(sfh.Code9) || !String.IsNullOrEmpty(sfh.Code10))
                    {
                        // A history entry with neither code is not listed but still sets the flags
                        // below.
                        AddDiagnosisToList(sfh.Code9, sfh.Code10, sfh.Name, sfh.Name, listDiagnosis);
                    }

                    if (IsLactationDiagnosis(isFemale, sfh.Name, sfh.Code9, lactationDiagnosisList))
                    {
                        isLactation = true;
                    }

                    if (IsPregnancyDiagnosis(isFemale, sfh.Name, sfh.Code9, pregnancyDiagnosisList))
                    {
                        isPregnant = true;
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the option flags from scratch, so anything set on parameters earlier is
        /// replaced. Allergy match options come from four checkboxes; when none of them is checked,
        /// chkBoxAllergies is forced off on the criteria object, so Allergy screening is not
        /// requested.
        /// </summary>
        public static void SetDrugScreeningOption(DrugScreeningCriteria parsedDrugScreeningCriteria, DrugScreeningParameters parameters)
        {
            parameters.DrugScreeningOption = DrugScreeningOption.NoScreening;
            parameters.AllergyMatchOption = AllergyMatchOptions.NoChecks;
            parameters.IsGeriatic = false;

            if (parsedDrugScreeningCriteria.chkBoxAllergenClass.Checked)
            {
                // The flags accumulate with |=, so checking all four gives AllergenClass |
                // BaseIngredient | CrossSensitivity | Ingredient.
                parameters.AllergyMatchOption |= AllergyMatchOptions.AllergenClass;
            }

            if (parsedDrugScreeningCriteria.chkBoxBaseIngredient.Checked)
            {
                parameters.AllergyMatchOption |= AllergyMatchOptions.BaseIngredient;
            }

            if (parsedDrugScreeningCriteria.chkBoxCrossSensitivity.Checked)
            {
                parameters.AllergyMatchOption |= AllergyMatchOptions.CrossSensitivity;
            }

            if (parsedDrugScreeningCriteria.chkBoxIngredient.Checked)
            {
                parameters.AllergyMatchOption |= AllergyMatchOptions.Ingredient;
            }

            // This write changes the caller's criteria object, and it has to come before the
            // chkBoxAllergies test below for that test to see it.
            if (parameters.AllergyMatchOption == AllergyMatchOptions.NoChecks)
            {
                parsedDrugScreeningCriteria.chkBoxAllergies.Checked = false;
            }

            // Each checked box adds its own option flag and unchecked boxes add nothing, so with
            // every box unchecked the option stays NoScreening.
            if (parsedDrugScreeningCriteria.chkBoxDrugToDrug.Checked)
            {
                parameters.DrugScreeningOption |= DrugScreeningOption.DrugToDrug;
            }

            if (parsedDrugScreeningCriteria.chkBoxDuplicateIngredient.Checked)
            {
                parameters.DrugScreeningOption |= DrugScreeningOption.DuplicateIngredient;
            }

            if (parsedDrugScreeningCriteria.chkBoxDuplicateTherapy.Checked)
            {
                parameters.DrugScreeningOption |= DrugScreeningOption.DuplicateTherapy;
            }

            // minGeriatricAge years are turned into days by counting from year 1. For 65 years
            // that is 65 × 365 plus 16 leap days, 23741, and a patient counts as geriatric only
            // when AgeInDays is strictly greater.
            if (parsedDrugScreeningCriteria.chkBoxGeriatric.Checked)
            {
                parameters.DrugScreeningOption |= DrugScreeningOption.Geriatric;
                // The ######## format turns the decimal into a digit string for Int32.Parse,
                // rounding away any fraction.
                TimeSpan sp = new DateTime().AddYears(Int32.Parse(parsedDrugScreeningCriteria.minGeriatricAge.Value.ToString("########"))) - new DateTime();
                parameters.IsGeriatic = (parameters.AgeInDays > sp.TotalDays);
            }

            if (parsedDrugScreeningCriteria.chkBoxPediatric.Checked)
            {
                parameters.DrugScreeningOption |= DrugScreeningOption.Pediatric;
            }

            if (parsedDrugScreeningCriteria.chkBoxPregnancy.Checked)
            {
                parameters.DrugScreeningOption |= DrugScreeningOption.Pregnancy;
            }

            if(parsedDrugScreeningCriteria.chkBoxMedicalCondition.Checked)
            {
                parameters.DrugScreeningOption |= DrugScreeningOption.MedicalCondition;
            }

            if (parsedDrugScreeningCriteria.chkBoxLactation.Checked)
            {
                parameters.DrugScreeningOption |= DrugScreeningOption.Lactation;
            }

            if (parsedDrugScreeningCriteria.chkBoxAllergies.Checked)
            {
                parameters.DrugScreeningOption |= DrugScreeningOption.Allergy;
            }

            if (parsedDrugScreeningCriteria.chkBoxCustomDrugAllergy.Checked)
            {
                parameters.DrugScreeningOption |= DrugScreeningOption.PregnancyAllergyAdviceClass;
            }

            if (parsedDrugScreeningCriteria.chkBoxUserDefinedDrug.Checked)
            {
                parameters.DrugScreeningOption |= DrugScreeningOption.UserDefinedDrugs;
            }

            if (parsedDrugScreeningCriteria.chkBoxWarnFDB.Checked)
            {
                parameters.DrugScreeningOption |= DrugScreeningOption.FDBAlertsWarnings;
            }

            // The six severity filters are tested in order and each checked one overwrites the one
            // before, so the last checked filter wins; with none checked,
            // InteractionSeverityFilter is left as it was.
            if (parsedDrugScreeningCriteria.d2dFilter1.Checked)
            {
                parameters.InteractionSeverityFilter = fdbDDIMSeverityFilter.fdbDDIMSFContraindicated;
            }

            if (parsedDrugScreeningCriteria.d2dFilter2.Checked)
            {
                parameters.InteractionSeverityFilter = fdbDDIMSeverityFilter.fdbDDIMSFSevere;
            }

            if (parsedDrugScreeningCriteria.d2dFilter3.Checked)
            {
                parameters.InteractionSeverityFilter = fdbDDIMSeverityFilter.fdbDDIMSFModerate;
            }

            if (parsedDrugScreeningCriteria.d2dFilter4.Checked)
            {
                parameters.InteractionSeverityFilter = fdbDDIMSeverityFilter.fdbDDIMSFUnknownContraindicated;
            }

            if (parsedDrugScreeningCriteria.d2dFilter5.Checked)
            {
                parameters.InteractionSeverityFilter = fdbDDIMSeverityFilter.fdbDDIMSFUnknownSevere;
            }

            if (parsedDrugScreeningCriteria.d2dFilter6.Checked)
            {
                parameters.InteractionSeverityFilter = fdbDDIMSeverityFilter.fdbDDIMSFUnknownModerate;
            }

            // The cast truncates any fractional day count toward zero.
            parameters.AllowNoOfDaysExpired = (int)parsedDrugScreeningCriteria.daysExpired.Value;
            // The color indexes follow GetRTFColorTable's fixed checkbox order.
            parameters.RTFColorTable = GetRTFColorTable(parsedDrugScreeningCriteria);
        }

        /// <summary>
        /// Holds the inputs CreateCachedInputs loads once; the Create overloads only read them, so
        /// one instance can be reused across calls on the same context.
        /// </summary>
        public class DrugScreeningParametersFactoryCachedInputs : IDrugScreeningParametersFactoryCachedInputs
        {
            public List<string> LactationDiagnosisList { get; set; }
            public ObjectContext ObjectContext { get; set; }
            public string PracticeDrugScreeningCriteria { get; set; }
            public List<string> PregnancyDiagnosisList { get; set; }
            public Guid? ProviderUid { get; set; }
        }
    }
}
