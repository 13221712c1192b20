/*
 * Decides whether a medication already stored on a visit (a RelVisitMedication and its
 * MedicationSIG) differs from a queued sig-writer prescription (SigwriterResultsDto).
 * ShouldNewRelVisitMedicationBeAdded compares the drug, dispensing flags, instruction, PRN,
 * problems, refills, route and unit. ShouldExistingRelVisitMedicationBeUpdated compares a separate
 * set: administration, author, category, consent, funding, manufacturer, site, eligibility,
 * prescriber, procedure, pharmacy, prior-auth, specialty and screening. Both return true at the
 * first difference they find and false only when every check matches. Some stored values are
 * rebuilt through _sigwriterService so that both sides have the same shape. The private helpers at
 * the end make null, empty, padded or MinValue inputs compare as equal.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppService.Core.Models.Appointments;
using AppService.Core.Models.Lists;
using AppService.Core.Models.Medication;
using AppService.Core.Models.Patients;
using AppService.Core.Models.Security;
using AppService.Core.Models.Visits;
using FrameworkBO;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.Prm.BusinessObject;
using TXTextControl;
using AppService.Core.Exceptions;
using Newtonsoft.Json;

namespace cyviRix.FrameworkBO.Services.NCPDP
{
    public partial class PrescribeClientService : IPrescribeClientService
    {
        /// <summary>
        /// Walks the fields in a fixed order and returns true at the first mismatch, so later
        /// checks, including the service calls, never run once a difference is found.
        /// rvm.MedicationSIG and queuedVisitPrescription.Drug are dereferenced without null checks,
        /// so callers must supply both. For nullable lookups the same pattern repeats throughout:
        /// null on exactly one side is a difference, null on both sides is a match, and otherwise
        /// the lookup Ids are compared.
        /// </summary>
        private bool ShouldNewRelVisitMedicationBeAdded(RelVisitMedication rvm, SigwriterResultsDto queuedVisitPrescription) 
        {
            if (queuedVisitPrescription.DispenseAsWritten != rvm.MedicationSIG.DispenseAsWritten)
            {
                return true;
            }
            if (queuedVisitPrescription.BrandMedicallyNecessary != rvm.MedicationSIG.BrandMedicallyNecessary)
            {
                return true;
            }
            if (queuedVisitPrescription.Drug.MedId != rvm.MedicationSIG.FDB_MEDID)
            {
                return true;
            }
            // The stored SIG is turned back into an instruction object by the sig-writer service,
            // so it can be compared field by field with the queued instruction. When both
            // instructions are null, the whole instruction block below is skipped.
            var queuedVisitRxInstruction = _sigwriterService.GetInstructionFromMedication(SigWriterType.Med, rvm.MedicationSIG);
            if (queuedVisitRxInstruction == null && queuedVisitPrescription.Instruction != null)
            {
                return true;
            }
            if (queuedVisitRxInstruction != null && queuedVisitPrescription.Instruction == null)
            {
                return true;
            }
            if (queuedVisitRxInstruction != null && queuedVisitPrescription.Instruction != null)
            {
                // These values are compared as int? with the lifted != operator. Two nulls count
                // as equal, but null and 0 count as different, which is stricter than
                // AreIntegersEqual used for refills further down.
                int? daysFromMed = queuedVisitRxInstruction.Days != null ? (int?)queuedVisitRxInstruction.Days: null;
                int? daysFromMedToBeAddedAgain = queuedVisitPrescription.Instruction.Days != null ? (int?)queuedVisitPrescription.Instruction.Days: null;
                if (daysFromMed != daysFromMedToBeAddedAgain)
                {
                    return true;
                }
                // Text fields go through AreStringsEqual, which trims and ignores case, so " Daily
                // " matches "daily" and null matches "".
                if (!AreStringsEqual(queuedVisitRxInstruction.EndText, queuedVisitPrescription.Instruction.EndText))
                {
                    return true;
                }
                if (!AreStringsEqual(queuedVisitRxInstruction.DosageQuantity, queuedVisitPrescription.Instruction.DosageQuantity))
                {
                    return true;
                }
                // Dosage unit, frequency and action are compared by their Id once both sides are
                // present.
                if (queuedVisitRxInstruction.DosageUnit == null && queuedVisitPrescription.Instruction.DosageUnit != null)
                {
                    return true;
                }
                if (queuedVisitRxInstruction.DosageUnit != null && queuedVisitPrescription.Instruction.DosageUnit == null)
                {
                    return true;
                }
                if (queuedVisitRxInstruction.DosageUnit != null && queuedVisitPrescription.Instruction.DosageUnit != null && queuedVisitRxInstruction.DosageUnit.Id != queuedVisitPrescription.Instruction.DosageUnit.Id)
                {
                    return true;
                }
                if (queuedVisitRxInstruction.Frequency == null && queuedVisitPrescription.Instruction.Frequency != null)
                {
                    return true;
                }
                if (queuedVisitRxInstruction.Frequency != null && queuedVisitPrescription.Instruction.Frequency == null)
                {
                    return true;
                }
                if (queuedVisitRxInstruction.Frequency != null && queuedVisitPrescription.Instruction.Frequency != null && queuedVisitRxInstruction.Frequency.Id != queuedVisitPrescription.Instruction.Frequency.Id)
                {
                    return true;
                }
                if (!AreStringsEqual(queuedVisitRxInstruction.InternalNote, queuedVisitPrescription.Instruction.InternalNote))
                {
                    return true;
                }
                if (!AreStringsEqual(queuedVisitRxInstruction.PharmacyInstructions, queuedVisitPrescription.Instruction.PharmacyInstructions))
                {
                    return true;
                }
                if (!AreStringsEqual(queuedVisitRxInstruction.PostDosageQuantityText, queuedVisitPrescription.Instruction.PostDosageQuantityText))
                {
                    return true;
                }
                if (!AreStringsEqual(queuedVisitRxInstruction.PostDosageUnitText, queuedVisitPrescription.Instruction.PostDosageUnitText))
                {
                    return true;
                }
                if (!AreStringsEqual(queuedVisitRxInstruction.PostFrequencyText, queuedVisitPrescription.Instruction.PostFrequencyText))
                {
                    return true;
                }
                if (!AreStringsEqual(queuedVisitRxInstruction.PostPrnText, queuedVisitPrescription.Instruction.PostPrnText))
                {
                    return true;
                }
                if (!AreStringsEqual(queuedVisitRxInstruction.PostRouteText, queuedVisitPrescription.Instruction.PostRouteText))
                {
                    return true;
                }
                // Start and stop dates are compared at day precision only, so a different time on
                // the same calendar day does not count as a change.
                if (!AreDatesEqual(queuedVisitRxInstruction.StartDate, queuedVisitPrescription.Instruction.StartDate))
                {
                    return true;
                }
                if (!AreStringsEqual(queuedVisitRxInstruction.StartText, queuedVisitPrescription.Instruction.StartText))
                {
                    return true;
                }
                if (!AreDatesEqual(queuedVisitRxInstruction.StopDate, queuedVisitPrescription.Instruction.StopDate))
                {
                    return true;
                }
                if (!AreStringsEqual(queuedVisitRxInstruction.TotalQuantity, queuedVisitPrescription.Instruction.TotalQuantity))
                {
                    return true;
                }
                if (!AreStringsEqual(queuedVisitRxInstruction.PostActionText, queuedVisitPrescription.Instruction.PostActionText))
                {
                    return true;
                }
                if (queuedVisitRxInstruction.Action == null && queuedVisitPrescription.Instruction.Action != null)
                {
                    return true;
                }
                if (queuedVisitRxInstruction.Action != null && queuedVisitPrescription.Instruction.Action == null)
                {
                    return true;
                }
                if (queuedVisitRxInstruction.Action != null && queuedVisitPrescription.Instruction.Action != null && queuedVisitRxInstruction.Action.Id != queuedVisitPrescription.Instruction.Action.Id)
                {
                    return true;
                }
            }
            // The PRN and later checks sit outside the instruction block, so they still run when
            // neither side has an instruction.
            if (queuedVisitPrescription.IsPrn != rvm.MedicationSIG.IsPRN)
            {
                return true;
            }
            if (rvm.MedicationSIG.MedicationPRNReason == null && queuedVisitPrescription.PrnReason != null)
            {
                return true;
            }
            if (rvm.MedicationSIG.MedicationPRNReason != null && queuedVisitPrescription.PrnReason == null)
            {
                return true;
            }
            // The queued PrnReason.Id is matched against the stored MedicationPRNReasonUid.
            if (rvm.MedicationSIG.MedicationPRNReason != null && queuedVisitPrescription.PrnReason != null && queuedVisitPrescription.PrnReason.Id != rvm.MedicationSIG.MedicationPRNReason.MedicationPRNReasonUid)
            {
                return true;
            }
            // The problem list attached to the stored SIG is rebuilt through the service and
            // compared with the queued Problems.
            var medicationSIGProblems = _sigwriterService.GetProblemsFromMedication(rvm.MedicationSIG, SigWriterType.Med, true);
            if (medicationSIGProblems == null && queuedVisitPrescription.Problems != null)
            {
                return true;
            }
            if (medicationSIGProblems != null && queuedVisitPrescription.Problems == null)
            {
                return true;
            }

            if (medicationSIGProblems != null && queuedVisitPrescription.Problems != null)
            {
                // A different count is a change straight away. With equal counts, each stored
                // problem must find a matching queued entry, otherwise the method returns true.
                if (medicationSIGProblems.Count != queuedVisitPrescription.Problems.Count)
                {
                    return true;
                }

                foreach (var problemFromMed in medicationSIGProblems)
                {
                    // The predicate is true when a queued entry matches problemFromMed. Two
                    // non-problem entries match only when both the ICD-9 and the ICD-10 codes are
                    // equal. Two problem entries match on DiseaseId. An entry whose IsProblem
                    // differs from the stored one never matches.
                    var probleIsUnique = queuedVisitPrescription.Problems.Where(e =>
                    {
                        if (!e.IsProblem && e.IsProblem == problemFromMed.IsProblem &&
                            e.Icd9Code == problemFromMed.Icd9Code && e.Icd10Code == problemFromMed.Icd10Code)
                        {
                            return true;
                        }

                        // The inner branch comes down to DiseaseId equality: different ids return
                        // false and equal ids return true.
                        if (e.IsProblem && e.IsProblem == problemFromMed.IsProblem)
                        {
                            if (e.DiseaseId != problemFromMed.DiseaseId)
                            {
                                return false;
                            }

                            return e.DiseaseId == problemFromMed.DiseaseId;
                        }

                        return false;
                    }).Any();

                    if (!probleIsUnique)
                    {
                        return true;
                    }
                }
            }

            // AreIntegersEqual treats null as 0, so a queued RefillQuantity of null and a stored
            // RefillQuantityNull of 0 count as the same. A value of 2 against 3 is a change.
            if (!AreIntegersEqual(queuedVisitPrescription.RefillQuantity != null ? (int?)queuedVisitPrescription.RefillQuantity : 
                                     null, 
                                 rvm.MedicationSIG.RefillQuantityNull != null ? (int?)rvm.MedicationSIG.RefillQuantityNull: null))
            {
                return true;
            }
            // The route comes from GetRoute on the SIG and is matched on MedicationRouteUid
            // against the queued Route.Id.
            var medicationSigRoute = rvm.MedicationSIG.GetRoute();
            if (medicationSigRoute == null && queuedVisitPrescription.Route != null)
            {
                return true;
            }
            if (medicationSigRoute != null && queuedVisitPrescription.Route == null)
            {
                return true;
            }
            if (medicationSigRoute != null && queuedVisitPrescription.Route != null && medicationSigRoute.MedicationRouteUid != queuedVisitPrescription.Route.Id)
            {
                return true;
            }
            // The unit of measure is compared the same way, using SIGQuantityUnitOfMeasureUid
            // against UnitOfMeasure.Id.
            if (rvm.MedicationSIG.SIGQuantityUnitOfMeasure == null && queuedVisitPrescription.UnitOfMeasure != null)
            {
                return true;
            }
            if (rvm.MedicationSIG.SIGQuantityUnitOfMeasure != null && queuedVisitPrescription.UnitOfMeasure == null)
            {
                return true;
            }
            if (rvm.MedicationSIG.SIGQuantityUnitOfMeasure != null && queuedVisitPrescription.UnitOfMeasure != null && rvm.MedicationSIG.SIGQuantityUnitOfMeasure.SIGQuantityUnitOfMeasureUid != queuedVisitPrescription.UnitOfMeasure.Id)
            {
                return true;
            }

            // This is reached only after every comparison above has matched.
            return false;
        }
        /// <summary>
        /// Uses the same first-mismatch pattern as ShouldNewRelVisitMedicationBeAdded, over the
        /// fields that method does not check. Several stored values (author code, monograph flag,
        /// administered flag, consent text, procedure, pharmacy, prior-auth, specialty) are derived
        /// through _sigwriterService rather than read directly. Whether they match therefore
        /// depends on how the service builds them. rvm.MedicationSIG must be non-null.
        /// </summary>
        private bool ShouldExistingRelVisitMedicationBeUpdated(RelVisitMedication rvm, SigwriterResultsDto queuedVisitPrescription)
        {
            
            // Compared to the second. A DateTime.MinValue on either side is treated the same as
            // null.
            if (!AreDateTimesEqual(queuedVisitPrescription.AdministeredDateTime, rvm.MedicationSIG.AdministeredDateTime))
            {
                return true;
            }

            // The stored author code is derived by the service from the SIG and then compared as a
            // trimmed string, ignoring case.
            var authorCode = _sigwriterService.GetAuthorCode(SigWriterType.Med, rvm.MedicationSIG);
            if (!AreStringsEqual(queuedVisitPrescription.AuthorCode, authorCode))
            {
                return true;
            }

            if ((rvm.MedicationSIG.MedicationCategory == null) && (queuedVisitPrescription.Category != null))
            {
                return true;
            }

            if ((rvm.MedicationSIG.MedicationCategory != null) && (queuedVisitPrescription.Category == null))
            {
                return true;
            }

            if ((rvm.MedicationSIG.MedicationCategory != null) && (queuedVisitPrescription.Category != null) && (queuedVisitPrescription.Category.Id != rvm.MedicationSIG.MedicationCategory.MedicationCategoryUid))
            {
                return true;
            }


            if (!AreDatesEqual(queuedVisitPrescription.ExpirationDate, rvm.MedicationSIG.ExpirationDate))
            {
                return true;
            }

            // The expected monograph flag is computed from the queued Drug together with rvm, not
            // read from a stored field.
            if (queuedVisitPrescription.IncludeMonograph != _sigwriterService.GetIncludeMonograph(SigWriterType.Med, queuedVisitPrescription.Drug, rvm))
            {
                return true;
            }

            if (!AreStringsEqual(queuedVisitPrescription.Initials, rvm.MedicationSIG.Initials))
            {
                return true;
            }

            if (queuedVisitPrescription.IsAdministered != _sigwriterService.GetIsAdministered(SigWriterType.Med,
                rvm.MedicationSIG))
            {
                return true;
            }

            // The queued IsMaintenanclanleRiation is compared with the stored IsMaintenanceDrug.
            if (queuedVisitPrescription.IsMaintenanclanleRiation != rvm.MedicationSIG.IsMaintenanceDrug)
            {
                return true;
            }

            if (queuedVisitPrescription.IsHighRiskMedication != rvm.MedicationSIG.IsHighRiskDrug)
            {
                return true;
            }

            if (!AreStringsEqual(queuedVisitPrescription.LotNumber, rvm.MedicationSIG.LotNumber))
            {
                return true;
            }

            // The consent text is rebuilt from the queued drug and the stored SIG, then compared
            // with the queued text using AreStringsEqual.
            var queuedMedicationConsentInfoHowDiscussedString = _sigwriterService.GetMedicationConsentInfoHowDiscussed(SigWriterType.Med, queuedVisitPrescription.Drug, rvm.MedicationSIG);

            if (!AreStringsEqual(queuedVisitPrescription.MedicationConsentInfoHowDiscussed, queuedMedicationConsentInfoHowDiscussedString))
            {
                return true;
            }

            if (rvm.MedicationSIG.MedicationFundingSource == null && queuedVisitPrescription.MedicationFundingSource != null)
            {
                return true;
            }

            if (rvm.MedicationSIG.MedicationFundingSource != null && queuedVisitPrescription.MedicationFundingSource == null)
            {
                return true;
            }

            if (rvm.MedicationSIG.MedicationFundingSource != null && queuedVisitPrescription.MedicationFundingSource != null && queuedVisitPrescription.MedicationFundingSource.Id != rvm.MedicationSIG.MedicationFundingSource.MedicationFundingSourceUid)
            {
                return true;
            }

            if (rvm.MedicationSIG.MedicationMfr == null && queuedVisitPrescription.MedicationManufacturer != null)
            {
                return true;
            }

            if (rvm.MedicationSIG.MedicationMfr != null && queuedVisitPrescription.MedicationManufacturer == null)
            {
                return true;
            }

            if (rvm.MedicationSIG.MedicationMfr != null && queuedVisitPrescription.MedicationManufacturer != null && queuedVisitPrescription.MedicationManufacturer.Id != rvm.MedicationSIG.MedicationMfr.MedicationMfrUid)
            {
                return true;
            }

            if (rvm.MedicationSIG.MedicationSite == null && queuedVisitPrescription.MedicationSite != null)
            {
                return true;
            }

            if (rvm.MedicationSIG.MedicationSite != null && queuedVisitPrescription.MedicationSite == null)
            {
                return true;
            }

            if (rvm.MedicationSIG.MedicationSite != null && queuedVisitPrescription.MedicationSite != null && queuedVisitPrescription.MedicationSite.Id != rvm.MedicationSIG.MedicationSite.MedicationSiteUid)
            {
                return true;
            }

            // A queued eligibility is matched on its PatienteRxElgibilityUid. When there is no
            // queued eligibility, the only stored value that matches is Guid.Empty.
            if (queuedVisitPrescription.PatienteRxEligibility != null)
            {
                if (queuedVisitPrescription.PatienteRxEligibility.PatienteRxElgibilityUid != rvm.MedicationSIG.PatienteRxEligibilityUid)
                {
                    return true;
                }
            }
            else
            {
                if (Guid.Empty != rvm.MedicationSIG.PatienteRxEligibilityUid)
                {
                    return true;
                }
            }

            if (rvm.MedicationSIG.Provider == null && queuedVisitPrescription.Prescriber != null)
            {
                return true;
            }

            if (rvm.MedicationSIG.Provider != null && queuedVisitPrescription.Prescriber == null)
            {
                return true;
            }

            // The prescriber is matched on Prescriber.Id against the stored Provider.PersonUid.
            if (rvm.MedicationSIG.Provider != null && queuedVisitPrescription.Prescriber != null && queuedVisitPrescription.Prescriber.Id != rvm.MedicationSIG.Provider.PersonUid)
            {
                return true;
            }

            // The procedure is matched on ProcedureId once both sides are present.
            var queuedVisitMedProcedure = _sigwriterService.GetProcedureFromMedication(SigWriterType.Med, rvm.MedicationSIG);

            if (queuedVisitMedProcedure == null && queuedVisitPrescription.Procedure != null)
            {
                return true;
            }

            if (queuedVisitMedProcedure != null && queuedVisitPrescription.Procedure == null)
            {
                return true;
            }

            if (queuedVisitPrescription.Procedure != null && queuedVisitMedProcedure != null && queuedVisitPrescription.Procedure.ProcedureId != queuedVisitMedProcedure.ProcedureId)
            {
                return true;
            }


            // The pharmacy is matched on PharmacyId once both sides are present.
            var queuedVisitMedPharmacy = _sigwriterService.GetPharmacyFromMedication(SigWriterType.Med, rvm.MedicationSIG);

            if (queuedVisitMedPharmacy == null && queuedVisitPrescription.Pharmacy != null)
            {
                return true;
            }

            if (queuedVisitMedPharmacy != null && queuedVisitPrescription.Pharmacy == null)
            {
                return true;
            }

            if (queuedVisitMedPharmacy != null && queuedVisitPrescription.Pharmacy != null && 
                queuedVisitMedPharmacy.PharmacyId != queuedVisitPrescription.Pharmacy.PharmacyId)
            {
                return true;
            }

            // Both flags go through AreBooleansEqual, so null on one side and false on the other
            // count as the same.
            var queuedVisitMedSendPriorAuth = _sigwriterService.GetSendPriorAuthFromMedication(
                SigWriterType.Med, rvm);

            if (!AreBooleansEqual(queuedVisitMedSendPriorAuth, queuedVisitPrescription.SendPriorAuth))
            {
                return true;
            }

            var queuedVisitMedSendIsSpecialty = _sigwriterService.GetSendIsSpecialtyFromMedication(
                SigWriterType.Med, rvm);

            if (!AreBooleansEqual(queuedVisitMedSendIsSpecialty, queuedVisitPrescription.SendIsSpecialty))
            {
                return true;
            }

            // The specialty download time is compared to the second, with MinValue treated as
            // absent.
            var queuedVisitMedSpecialtySureScriptsDownloadDateTime = _sigwriterService.GetSpecialtySureScriptsDownloadDateTimeFromMedication(rvm);

            if (!AreDateTimesEqual(queuedVisitPrescription.SpecialtySureScriptsDownloadDateTime, queuedVisitMedSpecialtySureScriptsDownloadDateTime))
            {
                return true;
            }

            // The screening override reason and the screening result are compared as trimmed
            // strings, ignoring case.
            if (!AreStringsEqual(rvm.MedicationSIG.ReasonForOverrideScreening, queuedVisitPrescription.ScreeningOverride))
            {
                return true;
            }

            if (!AreStringsEqual(rvm.MedicationSIG.DrugScreeningResult, queuedVisitPrescription.ScreeningResult))
            {
                return true;
            }

            // This is reached only when every field above matches.
            return false;
        }
        /// <summary>
        /// Null and empty both become "". Any other value is trimmed, so "  abc " becomes "abc" and
        /// whitespace-only input also becomes "".
        /// </summary>
        private string NormalizeString(string strToNormalize)
        {
            if (!string.IsNullOrEmpty(strToNormalize))
            {
                return strToNormalize.Trim();
            }
            return string.Empty;
        }
        /// <summary>
        /// Both sides are normalized first, so null, "" and "   " are all equal. Case is ignored
        /// using the current culture's rules.
        /// </summary>
        private bool AreStringsEqual(string str1, string str2)
        {
            var normalizedStr1 = NormalizeString(str1);
            var normalizedStr2 = NormalizeString(str2);

            return String.Equals(normalizedStr1, normalizedStr2, StringComparison.CurrentCultureIgnoreCase);
        }
        /// <summary>
        /// Both values are formatted to whole seconds before comparing, so 10:15:30.200 and
        /// 10:15:30.900 are equal. The DateTime Kind is not compared. Null and MinValue both become
        /// "", so they match each other.
        /// </summary>
        private Boolean AreDateTimesEqual(DateTime? dt1, DateTime? dt2)
        {
            var dtOrig = (dt1 == null || dt1 == DateTime.MinValue) ? String.Empty : dt1.Value.ToString("MM/dd/yyyy HH:mm:ss");
            var dtNew = (dt2 == null || dt2 == DateTime.MinValue) ? String.Empty : dt2.Value.ToString("MM/dd/yyyy HH:mm:ss");
            return (dtOrig == dtNew);
        }
        /// <summary>
        /// Only the calendar date is formatted, so any two times on the same day are equal. Null
        /// and MinValue count as the same.
        /// </summary>
        private Boolean AreDatesEqual(DateTime? dt1, DateTime? dt2)
        {
            string dtOrig = (dt1 == null || dt1 == DateTime.MinValue) ? String.Empty : dt1.Value.ToString("MM/dd/yyyy");
            string dtNew = (dt2 == null || dt2 == DateTime.MinValue) ? String.Empty : dt2.Value.ToString("MM/dd/yyyy");
            return (dtOrig == dtNew);
        }
        /// <summary>
        /// A null value is read as false before comparing.
        /// </summary>
        private Boolean AreBooleansEqual(bool? bool1, bool? bool2) =>
            bool1.GetValueOrDefault() == bool2.GetValueOrDefault();
        /// <summary>
        /// A null value is read as 0 before comparing.
        /// </summary>
        private Boolean AreIntegersEqual(int? int1, int? int2) => int1.GetValueOrDefault() == int2.GetValueOrDefault();
    }
}
