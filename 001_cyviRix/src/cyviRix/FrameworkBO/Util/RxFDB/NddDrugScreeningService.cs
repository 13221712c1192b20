#region system directives

using AppService.Core.Exceptions;
using AppService.Core.Models.Medication;
using AppService.Frameworks.Core.Extensions;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.Prm.BusinessObject;
using cyviRix.Prm.BusinessObject.NonEntityObjects.DrugScreening;
using Neo.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

#endregion

namespace cyviRix.FrameworkBO.Util.RxFDB
{
    /// <summary>
    /// Provides a service layer for NDD Drug Screening functionality, acting as a wrapper around the
    /// existing NDD_DrugScreeningService and adding additional capabilities like parameter creation,
    /// result normalization, and adaptation to new data models.
    /// </summary>
    public class NddDrugScreeningService : INddDrugScreeningService
    {
        private readonly IDrugScreeningParametersFactory _drugScreeningParametersFactory;
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="NddDrugScreeningService"/> class.
        /// </summary>
        public NddDrugScreeningService(IDrugScreeningParametersFactory drugScreeningParametersFactory)
        {
            _drugScreeningParametersFactory = drugScreeningParametersFactory;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Performs drug screening using the NDD system with the provided parameters.
        /// </summary>
        /// <param name="objectContext">The Neo object context for database access</param>
        /// <param name="parameters">Drug screening parameters including patient information, medications, and screening settings</param>
        /// <returns>NDD drug screening results containing all identified warnings and alerts</returns>
        public NddDrugScreeningResults PerformNddDrugScreening(ObjectContext objectContext, DrugScreeningParameters parameters)
        {
            // Use existing service to perform the screening
            var existingService = new NDD_DrugScreeningService();
            var rawResults = existingService.PerformDrugScreening(objectContext, parameters);
            // This flag becomes true if any category produced at least one warning or finding, or
            // if the prospective drug is user-defined.
            var anyResults = false;

            // Create DrugScreeningResults with new enum type
            var res = new NddDrugScreeningResults
            {
                OverallSeverityLevel = NormalizedSeverityLevel.NoAlert,
                Version = existingService.GetFDBVersionInformation(rawResults)
            };
            // When the raw screening reports an error, only the error and version are copied
            // across. Status, proposed drug and all category results stay at their defaults.
            if (rawResults.Error.HasValue)
            {
                res.Error = rawResults.Error;
            }
            else
            {
                // ProposedDrug is set only when a new drug was supplied. For a screen of current
                // medications alone it stays null.
                if (parameters.NewDrugItem != null)
                {
                    res.ProposedDrug = new NddDrugScreeningResults.ProspectiveDrug
                    {
                        IsUserDefined = rawResults.ProspectiveDrugIsUserDefined,
                        Name = parameters.NewDrugItem.Name
                    };
                }
                // A user-defined prospective drug skips every per-category processor, so none of
                // the category sections are filled in. The result still counts as having results,
                // but it gets no disclaimer text.
                if (rawResults.ProspectiveDrugIsUserDefined)
                {
                    anyResults = true;
                }
                else
                {
                    // The processors run in a fixed order and each may only raise
                    // OverallSeverityLevel, never lower it, so the final level is the highest
                    // across all categories whatever the order. The |= operator evaluates every
                    // processor even after one returns true, so every category section is filled
                    // in; switching to || would skip the later ones.
                    anyResults |= ProcessActXResult(rawResults, res);
                    anyResults |= ProcessAllergyResult(rawResults, res);
                    anyResults |= ProcessDuplicateIngredientResult(rawResults, res);
                    anyResults |= ProcessDuplicateTherapyResult(rawResults, res);
                    anyResults |= ProcessGeriatricResult(rawResults, res);
                    anyResults |= ProcessInteractionResult(rawResults, res);
                    anyResults |= ProcessLactationResult(rawResults, res);
                    anyResults |= ProcessMedicalConditionResult(rawResults, res);
                    anyResults |= ProcessPediatricResult(rawResults, res);
                    anyResults |= ProcessPregnancyResult(rawResults, res);
                    anyResults |= ProcessUserDefinedAllergies(rawResults, res);
                    anyResults |= ProcessUserDefinedMedications(rawResults, res);
                }
                if (anyResults)
                {
                    // The database disclaimer applies only to results that came from the drug
                    // database. A user-defined prospective drug did not go through it, so it gets
                    // no disclaimer.
                    if (!rawResults.ProspectiveDrugIsUserDefined)
                        res.DisclaimerText = NDD_VersionDisclaimer.Disclaimer;
                    res.Status = ScreeningStatus.Results;
                }
                else
                {
                    // When nothing was found but the database version reports an expiry count and
                    // asks for a warning, the status becomes FdbOutdated and the severity stays at
                    // NoAlert, not null. This lets callers tell an empty result from an outdated
                    // database apart from a plain "no results".
                    if (res.Version != null && res.Version.NumberOfDaysExpired.HasValue && res.Version.WarnWhenExpired)
                    {
                        res.Status = ScreeningStatus.FdbOutdated;
                    }
                    else
                    {
                        // Only a clean result with no outdated-database warning clears the overall
                        // severity to null. Consumers can therefore read null as meaning no
                        // screening findings at all.
                        res.OverallSeverityLevel = null;
                        res.Status = ScreeningStatus.NoResults;
                    }
                }
            }
            // Plain text is generated on every path, including the error path. It is built from
            // the final result, so it has to come after the status and severity are set.
            res.PlainTextResults = NDD_PlainText.GeneratePlainText(parameters, res);
            return res;
        }

        /// <summary>
        /// Gets NDD drug screening results for a patient or visit, formatted for API consumption.
        /// </summary>
        /// <param name="oc">The Neo ObjectContext</param>
        /// <param name="patient">The patient object</param>
        /// <param name="visit">The visit object (can be null for patient-only context)</param>
        /// <param name="currentUserId">Current user ID</param>
        /// <returns>NDD drug screening results in API format</returns>
        public NddDrugScreeningResultDto GetNddDrugScreeningResultFromVisitOrPatient(
            ObjectContext oc,
            Patient patient,
            Visit visit,
            Guid currentUserId)
        {
            // The visit, when present, takes priority. Its own Patient is used, and the patient
            // argument is ignored.
            return visit != null
                ? GetNddDrugScreeningResultFromVisit(oc, visit, currentUserId)
                : GetNddDrugScreeningResultFromPatient(oc, patient, currentUserId);
        }

        /// <summary>
        /// Gets NDD drug screening results for a patient, formatted for API consumption.
        /// </summary>
        /// <param name="oc">The Neo ObjectContext</param>
        /// <param name="patient">The patient object</param>
        /// <param name="currentUserId">Current user ID</param>
        /// <returns>NDD drug screening results in API format</returns>
        public NddDrugScreeningResultDto GetNddDrugScreeningResultFromPatient(
            ObjectContext oc,
            Patient patient,
            Guid currentUserId)
        {
            // A patient-only screen uses the current local time as the visit date and an empty SIG
            // identifier.
            var map = GetNddDrugScreeningResults(oc, null, null, patient, null, DateTime.Now, Guid.Empty, currentUserId);
            return map;
        }

        /// <summary>
        /// Gets NDD drug screening results for a visit, formatted for API consumption.
        /// </summary>
        /// <param name="oc">The Neo ObjectContext</param>
        /// <param name="visit">The visit object</param>
        /// <param name="currentUserId">Current user ID</param>
        /// <returns>NDD drug screening results in API format</returns>
        public NddDrugScreeningResultDto GetNddDrugScreeningResultFromVisit(
            ObjectContext oc,
            Visit visit,
            Guid currentUserId)
        {
            // This cast throws if the visit has no date, and a null visit fails before that point.
            var map = GetNddDrugScreeningResults(oc, null, null, visit.Patient, visit, (DateTime)visit.VisitDate, Guid.Empty, currentUserId);
            return map;
        }

        /// <summary>
        /// Gets NDD drug screening results for a specific context, formatted for API consumption.
        /// </summary>
        /// <param name="oc">The Neo ObjectContext</param>
        /// <param name="newDrug">The new drug to be added (optional)</param>
        /// <param name="drugList">Current list of drugs (optional)</param>
        /// <param name="patient">The patient object</param>
        /// <param name="visit">The visit object (can be null for patient-only context)</param>
        /// <param name="visitDate">The visit date for screening context</param>
        /// <param name="medicationSIGUid">The medication SIG UID for context</param>
        /// <param name="currentUserId">Current user ID</param>
        /// <returns>NDD drug screening results in API format</returns>
        public NddDrugScreeningResultDto GetNddDrugScreeningResults(
            ObjectContext oc,
            DrugDto newDrug,
            List<DrugDto> drugList,
            Patient patient,
            Visit visit,
            DateTime visitDate,
            Guid medicationSIGUid,
            Guid currentUserId)
        {
            // Perform the actual screening using the old format
            var results = GetNddDrugScreeningResultsInternal(oc, newDrug, drugList, patient, visit, visitDate, medicationSIGUid, currentUserId);

            // Convert results to API format using extension method (same as service does)
            var map = results.Map<NddDrugScreeningResultDto>();

            return map;
        }

        #endregion

        #region Internal Methods

        /// <summary>
        /// Performs drug screening and returns results in the old domain format (NddDrugScreeningResults)
        /// </summary>
        /// <param name="oc">The Neo ObjectContext</param>
        /// <param name="newDrug">The new drug to be added (optional)</param>
        /// <param name="drugList">Current list of drugs (optional)</param>
        /// <param name="patient">The patient object</param>
        /// <param name="visit">The visit object (can be null for patient-only context)</param>
        /// <param name="visitDate">The visit date for screening context</param>
        /// <param name="medicationSIGUid">The medication SIG UID for context</param>
        /// <param name="currentUserId">Current user ID</param>
        /// <returns>NDD drug screening results in old domain format</returns>
        private NddDrugScreeningResults GetNddDrugScreeningResultsInternal(
            ObjectContext oc,
            DrugDto newDrug,
            List<DrugDto> drugList,
            Patient patient,
            Visit visit,
            DateTime visitDate,
            Guid medicationSIGUid,
            Guid currentUserId)
        {
            // Validate required parameters
            Throw.IfNull(patient, nameof(patient));

            // Build drug screening parameters
            var parameters = _drugScreeningParametersFactory.CreateForNewRx(
                currentUserId,
                newDrug.Map<DrugItem>(),
                drugList.MapType<DrugItem>()?.ToList(),
                patient,
                visit,
                visitDate,
                medicationSIGUid,
                oc);

            // Perform the screening
            var result = PerformNddDrugScreening(oc, parameters);

            return result;
        }
        
        /// <summary>
        /// Processes the ActX screening results from NDD screening and adds them to the results structure if any alerts are found.
        /// </summary>
        /// <param name="nddResults">The raw screening results from the NDD system containing ActX alerts</param>
        /// <param name="result">The normalized drug screening results object to append ActX warnings to</param>
        /// <returns>True if ActX alerts were found and added to results; otherwise, false</returns>
        private static bool ProcessActXResult(NDD_DrugScreeningResults nddResults, NddDrugScreeningResults result)
        {
            var actxResults = RxFDBClass.GetActXMessage(nddResults);
            // A null ActX message means no ActX section. A non-null message returns true even when
            // its alert list is empty.
            if (actxResults == null)
                return false;
            var warnings = actxResults.Alerts.Select(a => new NddDrugScreeningResults.ActXWarning
            {
                ExtendedSummary = a.ExtendedSummary,
                MedicationName = a.MedicationName,
                Seriousness = a.Seriousness,
                ShortSummary = a.ShortSummary
            }).ToList();
            // ActX alerts are listed but never raise the overall severity. Their section severity
            // is fixed at NoAlert, so they only count towards the presence of results.
            result.ActXResult = new NddDrugScreeningResults.ActXScreening
            {
                OverallSeverityLevel = NormalizedSeverityLevel.NoAlert,
                Warnings = warnings
            };
            return true;
        }

        /// <summary>
        /// Determines whether a specific allergen-medication pair already exists in the allergy warnings collection.
        /// </summary>
        /// <param name="warnings">The list of existing allergy warnings to check</param>
        /// <param name="allergenName">The name of the allergen to search for</param>
        /// <param name="medicationName">The name of the medication to search for</param>
        /// <returns>True if the allergen-medication pair already exists; otherwise, false</returns>
        private static bool AllergyMedicationPairPresent(List<NddDrugScreeningResults.AllergyWarning> warnings, string allergenName, string medicationName)
        {
            foreach (var warning in warnings)
            {
                // This needs both names to be non-null on the incoming alert and on every stored
                // warning, because ToLower is called on each of them. The check is a linear scan,
                // so the total cost grows with the square of the number of alerts.
                if (allergenName.ToLower() == warning.AllergenName.ToLower()
                    && medicationName.ToLower() == warning.MedicationName.ToLower())
                    return true;
            }
            return false;
        }
        
        /// <summary>
        /// Processes allergy screening results from NDD screening and adds them to the results structure if any alerts are found.
        /// Filters out duplicate allergen-medication pairs before processing.
        /// </summary>
        /// <param name="nddResults">The raw screening results from the NDD system containing allergy alerts</param>
        /// <param name="result">The normalized drug screening results object to append allergy warnings to</param>
        /// <returns>True if allergy alerts were found and added to results; otherwise, false</returns>
        private static bool ProcessAllergyResult(NDD_DrugScreeningResults nddResults, NddDrugScreeningResults result)
        {
            if (nddResults.AllergyAlerts == null)
                return false;
            var allergyWarnings = new List<NddDrugScreeningResults.AllergyWarning>();
            foreach (var a in nddResults.AllergyAlerts)
            {
                // Allergen and medication pairs are compared without regard to case, so
                // "Penicillin"/"Amoxil" and "PENICILLIN"/"amoxil" produce a single warning. The
                // first occurrence wins, and the ingredient and cross-sensitivity details of later
                // duplicates are dropped.
                if(!AllergyMedicationPairPresent(allergyWarnings, a.AllergenName, a.MedicationName))
                {
                    var w = new NddDrugScreeningResults.AllergyWarning
                    {
                        AllergenName = a.AllergenName,
                        MedicationName = a.MedicationName,
                        InactiveIngredient = a.InactiveIngredient,
                        Ingredient = a.Ingredient,
                        SpecificAllergenGroup = a.SpecificAllergenGroup,
                        CrossSensitivity = a.CrossSensitivity
                    };
                    allergyWarnings.Add(w);
                }
            }
            if (allergyWarnings.Count == 0)
                return false;
            // Allergy findings always carry the fixed Allergy level, whatever detail the alerts
            // hold. The overall level is raised to it only when it is lower, so a higher level
            // already set by another category is kept.
            var maxsev = NormalizedSeverityLevel.Allergy;
            result.AllergyResult = new NddDrugScreeningResults.AllergyScreening();
            result.AllergyResult.OverallSeverityLevel = maxsev;
            result.AllergyResult.Warnings = allergyWarnings;
            if (result.OverallSeverityLevel < maxsev)
                result.OverallSeverityLevel = maxsev;
            return true;
        }
        
        /// <summary>
        /// Reduces duplicate ingredient warnings by grouping similar warnings and combining second medication names.
        /// </summary>
        /// <param name="warnings">The list of duplicate ingredient warnings to reduce</param>
        /// <returns>A reduced list of duplicate ingredient warnings with consolidated data</returns>
        public static List<NddDrugScreeningResults.DuplicateIngredientWarning> ReduceDuplicateIngredientResult(List<NddDrugScreeningResults.DuplicateIngredientWarning> warnings)
        {
            try
            {
                // Null, empty and single-item lists come back as the same instance, unchanged. In
                // particular, a single warning keeps its SecondMedicationName as it is and is not
                // rebuilt.
                if (warnings == null || warnings.Count <= 1)
                    return warnings;
                // Track unique warnings using a dictionary that keeps track of second medication names
                var uniqueWarnings = new Dictionary<NddDrugScreeningResults.DuplicateIngredientWarning, List<string>>();
                var reducedWarnings = new List<NddDrugScreeningResults.DuplicateIngredientWarning>();
                foreach (var warning in warnings)
                {
                    // Create a warning with null SecondMedicationName for change-point identification purposes
                    var currentWarning = new NddDrugScreeningResults.DuplicateIngredientWarning
                    {
                        FirstMedicationName = warning.FirstMedicationName,
                        IngredientList = warning.IngredientList,
                        IngredientListCount = warning.IngredientListCount,
                        SecondMedicationName = null
                    };
                    // Look for existing warning with same first three fields
                    foreach (var existing in uniqueWarnings.Keys)
                    {
                        // Warnings are grouped on FirstMedicationName, IngredientList and
                        // IngredientListCount. As an example, A/X/1/B and A/X/1/C merge into one
                        // warning, A/X/1 with "B, C".
                        if (existing.FirstMedicationName == currentWarning.FirstMedicationName && existing.IngredientList == currentWarning.IngredientList
                            && existing.IngredientListCount == currentWarning.IngredientListCount)
                        {
                            currentWarning = existing;
                            break;
                        }
                    }
                    // Groups keep the order in which each one first appeared in the input. The
                    // second names inside a group are sorted instead.
                    if (!uniqueWarnings.ContainsKey(currentWarning))
                    {
                        reducedWarnings.Add(currentWarning);
                        uniqueWarnings.Add(currentWarning, new List<string>());
                    }
                    // Add second medication name if not already present
                    if (!uniqueWarnings[currentWarning].Contains(warning.SecondMedicationName))
                        uniqueWarnings[currentWarning].Add(warning.SecondMedicationName);
                }
                var r = new List<NddDrugScreeningResults.DuplicateIngredientWarning>();
                foreach (var warning in reducedWarnings)
                {
                    var sb = new StringBuilder();
                    // Sort uses the default string comparer, which depends on the current culture.
                    // A null second name sorts first and adds nothing to the joined text, but it
                    // still triggers the ", " separator for the next name, so a group with null
                    // and "B" produces ", B".
                    uniqueWarnings[warning].Sort();
                    foreach (var secondMedName in uniqueWarnings[warning])
                    {
                        if (sb.Length > 0)
                            sb.Append(", ");
                        sb.Append(secondMedName);
                    }
                    r.Add(new NddDrugScreeningResults.DuplicateIngredientWarning
                    {
                        FirstMedicationName = warning.FirstMedicationName,
                        IngredientList = warning.IngredientList,
                        IngredientListCount = warning.IngredientListCount,
                        SecondMedicationName = sb.ToString()
                    });
                }
                return r;
            }
            catch
            {
                return warnings;
            }
        }
        
        /// <summary>
        /// Processes duplicate ingredient screening results from NDD screening and adds them to the results structure if any duplicates are found.
        /// </summary>
        /// <param name="nddResults">The raw screening results from the NDD system containing duplicate ingredient information</param>
        /// <param name="result">The normalized drug screening results object to append duplicate ingredient warnings to</param>
        /// <returns>True if duplicate ingredient alerts were found and added to results; otherwise, false</returns>
        private static bool ProcessDuplicateIngredientResult(NDD_DrugScreeningResults nddResults, NddDrugScreeningResults result)
        {
            if (nddResults.DuplicateIngredients == null)
                return false;
            var duplicateIngredientWarnings = new List<NddDrugScreeningResults.DuplicateIngredientWarning>();
            foreach (var a in nddResults.DuplicateIngredients)
            {
                var w = new NddDrugScreeningResults.DuplicateIngredientWarning
                {
                    FirstMedicationName = a.MedicationName1,
                    IngredientList = a.IngredientList,
                    IngredientListCount = a.ListCountNull,
                    SecondMedicationName = a.MedicationName2
                };
                duplicateIngredientWarnings.Add(w);
            }
            if (duplicateIngredientWarnings.Count == 0)
                return false;
            var maxsev = NormalizedSeverityLevel.DuplicateIngredient;
            result.DuplicateIngredientResult = new NddDrugScreeningResults.DuplicateIngredientScreening();
            result.DuplicateIngredientResult.OverallSeverityLevel = maxsev;
            // Reduction runs here, after the count check. The category is reported whenever the
            // source list was non-empty.
            result.DuplicateIngredientResult.Warnings = ReduceDuplicateIngredientResult(duplicateIngredientWarnings);
            if (result.OverallSeverityLevel < maxsev)
                result.OverallSeverityLevel = maxsev;
            return true;
        }
        
        /// <summary>
        /// Reduces duplicate therapy warnings by grouping similar warnings and combining second medication names.
        /// Creates change-points and combines multiple medications for the same therapy class into comma-delimited strings.
        /// </summary>
        /// <param name="warnings">The list of duplicate therapy warnings to reduce</param>
        /// <returns>A reduced list of duplicate therapy warnings with consolidated data</returns>
        public static List<NddDrugScreeningResults.DuplicateTherapyWarning> ReduceDuplicateTherapyResult(List<NddDrugScreeningResults.DuplicateTherapyWarning> warnings)
        {
            try
            {
                if (warnings == null || warnings.Count <= 1)
                    return warnings;
                // Track unique warnings using a dictionary that keeps track of second medication names
                var uniqueWarnings = new Dictionary<NddDrugScreeningResults.DuplicateTherapyWarning, List<string>>();
                var reducedWarnings = new List<NddDrugScreeningResults.DuplicateTherapyWarning>();
                foreach (var warning in warnings)
                {
                    // Create a warning with null SecondMedicationName for change-point identification purposes
                    var currentWarning = new NddDrugScreeningResults.DuplicateTherapyWarning
                    {
                        FirstMedicationName = warning.FirstMedicationName,
                        ClassDescription = warning.ClassDescription,
                        SecondMedicationName = null
                    };
                    // Look for existing warning with same first two fields
                    foreach (var existing in uniqueWarnings.Keys)
                    {
                        // Therapy warnings are grouped on FirstMedicationName and
                        // ClassDescription. As an example, A/Statin/B, A/Statin/C and A/Statin/B
                        // become a single A/Statin warning with "B, C", because a repeated second
                        // name is added only once.
                        if (existing.FirstMedicationName == currentWarning.FirstMedicationName
                            && existing.ClassDescription == currentWarning.ClassDescription)
                        {
                            currentWarning = existing;
                            break;
                        }
                    }
                    if (!uniqueWarnings.ContainsKey(currentWarning))
                    {
                        reducedWarnings.Add(currentWarning);
                        uniqueWarnings.Add(currentWarning, new List<string>());
                    }
                    // Add second medication name if not already present
                    if (!uniqueWarnings[currentWarning].Contains(warning.SecondMedicationName))
                        uniqueWarnings[currentWarning].Add(warning.SecondMedicationName);
                }
                var r = new List<NddDrugScreeningResults.DuplicateTherapyWarning>();
                foreach (var warning in reducedWarnings)
                {
                    var sb = new StringBuilder();
                    uniqueWarnings[warning].Sort();
                    foreach (var secondMedName in uniqueWarnings[warning])
                    {
                        if (sb.Length > 0)
                            sb.Append(", ");
                        sb.Append(secondMedName);
                    }
                    r.Add(new NddDrugScreeningResults.DuplicateTherapyWarning
                    {
                        FirstMedicationName = warning.FirstMedicationName,
                        ClassDescription = warning.ClassDescription,
                        SecondMedicationName = sb.ToString()
                    });
                }
                return r;
            }
            catch
            {
                return warnings;
            }
        }

        /// <summary>
        /// Processes duplicate therapy screening results from NDD screening and adds them to the results structure if any duplicates are found.
        /// </summary>
        /// <param name="nddResults">The raw screening results from the NDD system containing duplicate therapy information</param>
        /// <param name="result">The normalized drug screening results object to append duplicate therapy warnings to</param>
        /// <returns>True if duplicate therapy alerts were found and added to results; otherwise, false</returns>
        private static bool ProcessDuplicateTherapyResult(NDD_DrugScreeningResults nddResults, NddDrugScreeningResults result)
        {
            if (nddResults.DuplicateTherapies == null)
                return false;
            var duplicateTherapyWarnings = new List<NddDrugScreeningResults.DuplicateTherapyWarning>();
            foreach (var a in nddResults.DuplicateTherapies)
            {
                var w = new NddDrugScreeningResults.DuplicateTherapyWarning
                {
                    ClassDescription = a.ClassDescription,
                    FirstMedicationName = a.MedicationName1,
                    SecondMedicationName = a.MedicationName2
                };
                duplicateTherapyWarnings.Add(w);
            }
            if (duplicateTherapyWarnings.Count == 0)
                return false;
            var maxsev = NormalizedSeverityLevel.DuplicateTherapy;
            result.DuplicateTherapyResult = new NddDrugScreeningResults.DuplicateTherapyScreening();
            result.DuplicateTherapyResult.OverallSeverityLevel = maxsev;
            result.DuplicateTherapyResult.Warnings = ReduceDuplicateTherapyResult(duplicateTherapyWarnings);
            if (result.OverallSeverityLevel < maxsev)
                result.OverallSeverityLevel = maxsev;
            return true;
        }

        /// <summary>
        /// Processes geriatric precaution screening results from NDD screening and adds them to the results structure if any precautions are found.
        /// Identifies the highest severity level among all geriatric findings.
        /// </summary>
        /// <param name="nddResults">The raw screening results from the NDD system containing geriatric precaution information</param>
        /// <param name="result">The normalized drug screening results object to append geriatric precaution findings to</param>
        /// <returns>True if geriatric precaution alerts were found and added to results; otherwise, false</returns>
        private static bool ProcessGeriatricResult(NDD_DrugScreeningResults nddResults, NddDrugScreeningResults result)
        {
            if (nddResults.GeriatricPrecautions == null)
                return false;
            var gf = new List<NddDrugScreeningResults.GeriatricFinding>();
            var geriatricPrecautions = nddResults.GeriatricPrecautions;
            foreach (var a in geriatricPrecautions)
            {
                var drugLists = new List<string>();
                // Only an exact "Y" counts as set. Lowercase or any other value means the drug is
                // not on that list.
                if (a.BEERSIndicator == "Y")
                    drugLists.Add("BEERS");
                if (a.HEDISIndicator == "Y")
                    drugLists.Add("HEDIS");
                if (a.STOPPIndicator == "Y")
                    drugLists.Add("STOPP");
                var sev = a.GetSeverity();
                var s = new NddDrugScreeningResults.FindingSeverity
                {
                    Description = a.SeverityDescription,
                    NormalizedSeverity = sev.NormalizedSeverity,
                    Severity = sev.Severity,
                    ShortDescription = sev.ShortDescription
                };
                var gv = new NddDrugScreeningResults.GeriatricFinding
                {
                    MedicationName = a.MedicationName,
                    Narrative = a.Narrative,
                    Severity = s,
                    DrugListNames = drugLists.Count == 0 ? null : drugLists
                };
                gf.Add(gv);
            }
            if (gf.Count == 0)
                return false;
            // The overall severity is worked out from the raw precautions rather than from the
            // mapped findings. When it comes back null, the category is still reported but the
            // overall level stays at NoAlert.
            var hs = NDD_GeriatricPrecautions.GetHighestSeverity(geriatricPrecautions);
            var maxsev = hs?.NormalizedSeverity ?? NormalizedSeverityLevel.NoAlert;
            result.GeriatricResult = new NddDrugScreeningResults.GeriatricScreening
            {
                Findings = gf,
                OverallSeverity = hs
            };
            if (result.OverallSeverityLevel < maxsev)
                result.OverallSeverityLevel = maxsev;
            return true;
        }

        /// <summary>
        /// Reduces interaction findings by consolidating similar findings and grouping second medication names.
        /// </summary>
        /// <param name="findings">The list of interaction findings to reduce</param>
        /// <returns>A reduced list of interaction findings with consolidated data</returns>
        public static List<NddDrugScreeningResults.InteractionFinding> ReduceInteractionResult(List<NddDrugScreeningResults.InteractionFinding> findings)
        {
            try
            {
                if (findings == null || findings.Count <= 1)
                    return findings;
                // Track unique findings using a dictionary that keeps track of second medication names
                var uniqueFindings = new Dictionary<NddDrugScreeningResults.InteractionFinding, List<string>>();
                var reducedFindings = new List<NddDrugScreeningResults.InteractionFinding>();
                foreach (var finding in findings)
                {
                    // Create a finding with null SecondMedicationName for change-point identification purposes
                    var currentFinding = new NddDrugScreeningResults.InteractionFinding
                    {
                        FirstMedicationName = finding.FirstMedicationName,
                        Description = finding.Description,
                        Effects = finding.Effects ?? new List<string>(),
                        Severity = finding.Severity,
                        SecondMedicationName = null
                    };
                    // Look for existing finding with same first five fields
                    foreach (var existing in uniqueFindings.Keys)
                    {
                        if (existing.FirstMedicationName == currentFinding.FirstMedicationName
                            && existing.Description == currentFinding.Description
                            && existing.Effects.Count == currentFinding.Effects.Count) // Compare effects by count
                        {
                            // Check if all effects match (since lists might not be in same order)
                            bool effectsMatch = true;
                            foreach (var effect in currentFinding.Effects)
                            {
                                if (!existing.Effects.Contains(effect))
                                {
                                    effectsMatch = false;
                                    break;
                                }
                            }
                            // All four severity fields must be equal, and null-conditional access
                            // treats two null severities as equal. Findings that differ only in
                            // severity stay separate, each with its own list of second
                            // medications.
                            if (effectsMatch
                                && existing.Severity?.Description == currentFinding.Severity?.Description
                                && existing.Severity?.NormalizedSeverity == currentFinding.Severity?.NormalizedSeverity
                                && existing.Severity?.Severity == currentFinding.Severity?.Severity
                                && existing.Severity?.ShortDescription == currentFinding.Severity?.ShortDescription)
                            {
                                currentFinding = existing;
                                break;
                            }
                        }
                    }
                    if (!uniqueFindings.ContainsKey(currentFinding))
                    {
                        reducedFindings.Add(currentFinding);
                        uniqueFindings.Add(currentFinding, new List<string>());
                    }
                    // Add second medication name if not already present
                    if (!uniqueFindings[currentFinding].Contains(finding.SecondMedicationName))
                        uniqueFindings[currentFinding].Add(finding.SecondMedicationName);
                }
                var r = new List<NddDrugScreeningResults.InteractionFinding>();
                foreach (var finding in reducedFindings)
                {
                    var sb = new StringBuilder();
                    uniqueFindings[finding].Sort();
                    foreach (var secondMedName in uniqueFindings[finding])
                    {
                        if (sb.Length > 0)
                            sb.Append(", ");
                        sb.Append(secondMedName);
                    }
                    r.Add(new NddDrugScreeningResults.InteractionFinding
                    {
                        FirstMedicationName = finding.FirstMedicationName,
                        Description = finding.Description,
                        Effects = finding.Effects.Count == 0 ? null : finding.Effects,
                        Severity = finding.Severity,
                        SecondMedicationName = sb.ToString()
                    });
                }
                return r;
            }
            catch
            {
                return findings;
            }
        }
        
        /// <summary>
        /// Processes drug interaction screening results from NDD screening and adds them to the results structure if any interactions are found.
        /// Identifies the highest severity level among all interaction findings.
        /// </summary>
        /// <param name="nddResults">The raw screening results from the NDD system containing drug interaction information</param>
        /// <param name="result">The normalized drug screening results object to append interaction findings to</param>
        /// <returns>True if drug interaction alerts were found and added to results; otherwise, false</returns>
        private static bool ProcessInteractionResult(NDD_DrugScreeningResults nddResults, NddDrugScreeningResults result)
        {
            if (nddResults.DrugToDrugInteractions == null)
                return false;
            var inf = new List<NddDrugScreeningResults.InteractionFinding>();
            var drugToDrugInteractions = nddResults.DrugToDrugInteractions;
            foreach (var a in drugToDrugInteractions)
            {
                var effs = new List<string>();
                // Empty clinical effect slots are skipped. A finding with no effect text gets null
                // Effects rather than an empty list.
                if (!string.IsNullOrEmpty(a.ClinicalEffectText1))
                    effs.Add(a.ClinicalEffectText1);
                if (!string.IsNullOrEmpty(a.ClinicalEffectText2))
                    effs.Add(a.ClinicalEffectText2);
                if (!string.IsNullOrEmpty(a.ClinicalEffectText3))
                    effs.Add(a.ClinicalEffectText3);
                if (!string.IsNullOrEmpty(a.ClinicalEffectText4))
                    effs.Add(a.ClinicalEffectText4);
                var sev = a.GetSeverity();
                var s = new NddDrugScreeningResults.FindingSeverity
                {
                    Description = a.SeverityLevelDescription,
                    NormalizedSeverity = sev.NormalizedSeverity,
                    Severity = sev.Severity,
                    ShortDescription = sev.ShortDescription
                };
                var i = new NddDrugScreeningResults.InteractionFinding
                {
                    Description = a.InteractionDescription,
                    Effects = effs.Count == 0 ? null : effs,
                    FirstMedicationName = a.MedicationName1,
                    SecondMedicationName = a.MedicationName2,
                    Severity = s
                };
                inf.Add(i);
            }
            if (inf.Count == 0)
                return false;
            // The highest severity comes from the raw interactions, before reduction. Merging
            // therefore never changes the overall interaction severity.
            var hs = NDD_DrugToDrugInteraction.GetHighestSeverity(drugToDrugInteractions);
            var maxsev = hs?.NormalizedSeverity ?? NormalizedSeverityLevel.NoAlert;
            result.InteractionResult = new NddDrugScreeningResults.InteractionScreening
            {
                Findings = ReduceInteractionResult(inf),
                OverallSeverity = hs
            };
            if (result.OverallSeverityLevel < maxsev)
                result.OverallSeverityLevel = maxsev;
            return true;
        }

        /// <summary>
        /// Processes lactation precaution screening results from NDD screening and adds them to the results structure if any precautions are found.
        /// Identifies the highest severity level among all lactation findings.
        /// </summary>
        /// <param name="nddResults">The raw screening results from the NDD system containing lactation precaution information</param>
        /// <param name="result">The normalized drug screening results object to append lactation precaution findings to</param>
        /// <returns>True if lactation precaution alerts were found and added to results; otherwise, false</returns>
        private static bool ProcessLactationResult(NDD_DrugScreeningResults nddResults, NddDrugScreeningResults result)
        {
            if (nddResults.LactationPrecautions == null)
                return false;
            var lf = new List<NddDrugScreeningResults.LactationFinding>();
            var lactationPrecautions = nddResults.LactationPrecautions;
            foreach (var a in lactationPrecautions)
            {
                var sev = a.GetSeverity();
                var s = new NddDrugScreeningResults.FindingSeverity
                {
                    Description = a.SeverityLevelDescription,
                    NormalizedSeverity = sev.NormalizedSeverity,
                    Severity = sev.Severity,
                    ShortDescription = sev.ShortDescription
                };
                var v = new NddDrugScreeningResults.LactationFinding
                {
                    Description = a.Description,
                    EffectsOnInfant = a.EffectsOnInfant,
                    ExcretionPotential = a.ExcretionPotential,
                    MedicationName = a.MedicationName,
                    Severity = s,
                    SeverityDescription = a.SeverityDescription
                };
                lf.Add(v);
            }
            if (lf.Count == 0)
                return false;
            var hs = NDD_LactationPrecautions.GetHighestSeverity(lactationPrecautions);
            var maxsev = hs?.NormalizedSeverity ?? NormalizedSeverityLevel.NoAlert;
            result.LactationResult = new NddDrugScreeningResults.LactationScreening
            {
                Findings = lf,
                OverallSeverity = hs
            };
            if (result.OverallSeverityLevel < maxsev)
                result.OverallSeverityLevel = maxsev;
            return true;
        }
        
        /// <summary>
        /// Processes medical condition contraindication screening results from NDD screening and adds them to the results structure if any contraindications are found.
        /// Identifies the highest severity level among all medical condition findings.
        /// </summary>
        /// <param name="nddResults">The raw screening results from the NDD system containing medical condition contraindication information</param>
        /// <param name="result">The normalized drug screening results object to append medical condition findings to</param>
        /// <returns>True if medical condition contraindication alerts were found and added to results; otherwise, false</returns>
        private static bool ProcessMedicalConditionResult(NDD_DrugScreeningResults nddResults, NddDrugScreeningResults result)
        {
            if (nddResults.DrugDiseaseContraindications == null)
                return false;
            var mf = new List<NddDrugScreeningResults.MedicalConditionFinding>();
            var drugDiseaseContraindications = nddResults.DrugDiseaseContraindications;
            foreach (var a in drugDiseaseContraindications)
            {
                var sev = a.GetSeverity();
                var s = new NddDrugScreeningResults.FindingSeverity
                {
                    Description = a.SeverityDescription,
                    NormalizedSeverity = sev.NormalizedSeverity,
                    Severity = sev.Severity,
                    ShortDescription = sev.ShortDescription
                };
                var m = new NddDrugScreeningResults.MedicalConditionFinding
                {
                    DiseaseDescription = a.DiseaseDescription,
                    FdbDescription = a.FDBDescription,
                    MedicationName = a.MedicationName,
                    Severity = s
                };
                mf.Add(m);
            }
            if (mf.Count == 0)
                return false;
            var hs = NDD_DrugDiseaseContraindications.GetHighestSeverity(drugDiseaseContraindications);
            var maxsev = hs?.NormalizedSeverity ?? NormalizedSeverityLevel.NoAlert;
            result.MedicalConditionResult = new NddDrugScreeningResults.MedicalConditionScreening
            {
                Findings = mf,
                OverallSeverity = hs
            };
            if (result.OverallSeverityLevel < maxsev)
                result.OverallSeverityLevel = maxsev;
            return true;
        }
        
        /// <summary>
        /// Processes pediatric precaution screening results from NDD screening and adds them to the results structure if any precautions are found.
        /// Identifies the highest severity level among all pediatric findings.
        /// </summary>
        /// <param name="nddResults">The raw screening results from the NDD system containing pediatric precaution information</param>
        /// <param name="result">The normalized drug screening results object to append pediatric precaution findings to</param>
        /// <returns>True if pediatric precaution alerts were found and added to results; otherwise, false</returns>
        private static bool ProcessPediatricResult(NDD_DrugScreeningResults nddResults, NddDrugScreeningResults result)
        {
            if (nddResults.PediatricPrecautions == null)
                return false;
            var pf = new List<NddDrugScreeningResults.PediatricFinding>();
            var pediatricPrecautions = nddResults.PediatricPrecautions;
            foreach (var a in pediatricPrecautions)
            {
                var sev = a.GetSeverity();
                var s = new NddDrugScreeningResults.FindingSeverity
                {
                    Description = a.SeverityDescription,
                    NormalizedSeverity = sev.NormalizedSeverity,
                    Severity = sev.Severity,
                    ShortDescription = sev.ShortDescription
                };
                var p = new NddDrugScreeningResults.PediatricFinding
                {
                    MedicationName = a.MedicationName,
                    Narrative = a.Narrative,
                    Severity = s
                };
                pf.Add(p);
            }
            if (pf.Count == 0)
                return false;
            var hs = NDD_PediatricPrecautions.GetHighestSeverity(pediatricPrecautions);
            var maxsev = hs?.NormalizedSeverity ?? NormalizedSeverityLevel.NoAlert;
            result.PediatricResult = new NddDrugScreeningResults.PediatricScreening
            {
                Findings = pf,
                OverallSeverity = hs
            };
            if (result.OverallSeverityLevel < maxsev)
                result.OverallSeverityLevel = maxsev;
            return true;
        }
        
        /// <summary>
        /// Processes pregnancy precaution screening results from NDD screening and adds them to the results structure if any precautions are found.
        /// Identifies the highest severity level among all pregnancy findings.
        /// </summary>
        /// <param name="nddResults">The raw screening results from the NDD system containing pregnancy precaution information</param>
        /// <param name="result">The normalized drug screening results object to append pregnancy precaution findings to</param>
        /// <returns>True if pregnancy precaution alerts were found and added to results; otherwise, false</returns>
        private static bool ProcessPregnancyResult(NDD_DrugScreeningResults nddResults, NddDrugScreeningResults result)
        {
            if (nddResults.PregnancyPrecautions == null)
                return false;
            var pf = new List<NddDrugScreeningResults.PregnancyFinding>();
            var pregnancyPrecautions = nddResults.PregnancyPrecautions;
            foreach(var a in pregnancyPrecautions)
            {
                var sev = a.GetSeverity();
                var s = new NddDrugScreeningResults.FindingSeverity
                {
                    Description = a.SeverityDescription,
                    NormalizedSeverity = sev.NormalizedSeverity,
                    Severity = sev.Severity,
                    ShortDescription = sev.ShortDescription
                };
                var p = new NddDrugScreeningResults.PregnancyFinding
                {
                    MedicationName = a.MedicationName,
                    Narrative = a.Narrative,
                    Severity = s
                };
                pf.Add(p);
            }
            if (pf.Count == 0)
                return false;
            var hs = NDD_PregnancyPrecautions.GetHighestSeverity(pregnancyPrecautions);
            var maxsev = hs?.NormalizedSeverity ?? NormalizedSeverityLevel.NoAlert;
            result.PregnancyResult = new NddDrugScreeningResults.PregnancyScreening
            {
                Findings = pf,
                OverallSeverity = hs
            };
            if (result.OverallSeverityLevel < maxsev)
                result.OverallSeverityLevel = maxsev;
            return true;
        }
        
        /// <summary>
        /// Processes user-defined allergy items from the screening results and adds them to the results structure if any user-defined allergies are found.
        /// User-defined allergies are reported as non-FDB allergy alerts.
        /// </summary>
        /// <param name="nddResults">The raw screening results from the NDD system containing user-defined allergy items</param>
        /// <param name="result">The normalized drug screening results object to append user-defined allergy warnings to</param>
        /// <returns>True if user-defined allergy items were found and added to results; otherwise, false</returns>
        private static bool ProcessUserDefinedAllergies(NDD_DrugScreeningResults nddResults, NddDrugScreeningResults result)
        {
            if (nddResults.UserDefinedAllergies == null)
                return false;
            // Every user-defined allergy produces one warning, named only by DrugName. Duplicate
            // names are not merged.
            var allergyNames = nddResults.UserDefinedAllergies.Select(x => x.DrugName).ToList();
            if (allergyNames.Count == 0)
                return false;

            // Create non fdb allergy alert for each user defined allergy.
            var maxsev = NormalizedSeverityLevel.UserDefinedAllergy;
            var warnings = allergyNames.Select(x => new NddDrugScreeningResults.UserDefinedAllergyWarning
            {
                AllergyName = x,
            }).ToList();
            result.UserDefinedAllergyResult = new NddDrugScreeningResults.UserDefinedAllergyScreening()
            {
                OverallSeverityLevel = maxsev,
                Warnings = warnings
            };
            if (result.OverallSeverityLevel < maxsev)
                result.OverallSeverityLevel = maxsev;
            return true;
        }

        /// <summary>
        /// Processes user-defined medication screening results from NDD screening and adds them to the results structure if any user-defined medications are found.
        /// User-defined medications are reported as non-FDB drug alerts.
        /// </summary>
        /// <param name="nddResults">The raw screening results from the NDD system containing user-defined medication items</param>
        /// <param name="result">The normalized drug screening results object to append user-defined medication warnings to</param>
        /// <returns>True if user-defined medication items were found and added to results; otherwise, false</returns>
        private static bool ProcessUserDefinedMedications(NDD_DrugScreeningResults nddResults, NddDrugScreeningResults result)
        {
            if(nddResults.UserDefinedMedications == null)
                return false;
            // User-defined medications are listed one warning per entry, with no merging of
            // duplicate names.
            var medicationNames = nddResults.UserDefinedMedications.Select(x => x.Name).ToList();
            if(medicationNames.Count == 0)
                return false;

            // Create non fdb drug alert for each user defined medication.
            var maxsev = NormalizedSeverityLevel.UserDefinedMedication;
            var warnings = medicationNames.Select(x => new NddDrugScreeningResults.UserDefinedMedicationWarning
            {
                MedicationName = x,
            }).ToList();
            result.UserDefinedMedicationResult = new NddDrugScreeningResults.UserDefinedMedicationScreening()
            {
                OverallSeverityLevel = maxsev,
                Warnings = warnings
            };
            if (result.OverallSeverityLevel < maxsev)
                result.OverallSeverityLevel = maxsev;
            return true;
        }
        #endregion   

    }
}
