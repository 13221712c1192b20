/*
 * Builds, fills and writes back the prescription directions model that a sig writer screen edits.
 * It reads a MedicationSIG, with its visit link, into a SigwriterResultsDto, sets defaults for new
 * or changed prescriptions, and writes an edited SigwriterResultsDto back onto the MedicationSIG
 * and its first SIGDetail. A SigWriterType selects, through a family of Can... switches, which
 * parts are read or written for each screen variant, such as mode, pharmacy, procedure, author
 * code, consent, problems and dates. Quantity math runs from the instruction's dose, frequency and
 * days, and weight-based variable dosing turns a per-kg-per-day amount into a dose in the drug's
 * unit. Cloning copies a sig with its details and, when asked, its diagnosis and problem links,
 * leaving out those that are inactive on the patient's list. Validation problems are collected
 * into ValidationResult lists rather than thrown.
 */
using AppService.Core;
using AppService.Core.Models.Common;
using AppService.Core.Models.Dosing;
using AppService.Core.Models.Lists;
using AppService.Core.Models.Lists.Medications;
using AppService.Core.Models.Medication;
using AppService.Core.Models.Patients;
using AppService.Core.Models.Surescripts;
using AppService.Core.Repositories.Medication;
using AppService.Frameworks.Core.Extensions;
using AppService.Frameworks.Validation;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.FrameworkBO.Security;
using cyviRix.FrameworkBO.Services.NCPDP;
using cyviRix.FrameworkBO.WebServices.RestClients.SureScripts;
using cyviRix.Framework.Types;
using cyviRix.Prm.BusinessObject;
using cyviRix.Prm.BusinessObject.NonEntityObjects.Rx;
using Neo.Core;
using Neo.Core.Qualifiers;
using Neo.Database;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text;
using static Neo.Core.FetchSpecification;

namespace cyviRix.FrameworkBO.Rx
{
    public class SigwriterService : ISigwriterService
    {

        /// <summary>
        /// Security checks for prescribing as another provider and for discontinue rights, used by
        /// the prescriber lists, the default provider lookup and HasRxDiscontinueRights.
        /// </summary>
        private readonly IDelegateSecurityService _delegateSecurityService;
        /// <summary>
        /// Supplies patient weight and age for variable dosing in InitializeNewMedication: per
        /// visit when a visit is loaded, otherwise per patient.
        /// </summary>
        private readonly IRxDosingService _rxDosingService;
        /// <summary>
        /// Builds the DrugDto for a sig in GetSigwriterResultsFromMedication; its result also
        /// drives the consent and monograph decisions there.
        /// </summary>
        private readonly IRxDrugService _rxDrugService;
        /// <summary>
        /// Serializes and deserializes the whole SigwriterResultsDto kept in a visit medication's
        /// workflow XML.
        /// </summary>
        private readonly IPrescribeService _prescribeService;
        /// <summary>
        /// Scrubs the pharmacy instructions text when the public GetInstructionFromMedication reads
        /// a detail's comment; the static paths create their own instance instead.
        /// </summary>
        private readonly IRxParsePharmacyInstructionsService _rxParsePharmacyInstructionsService;
        /// <summary>
        /// Applies the legacy history import adjustments to a results object after it has been
        /// built from a sig.
        /// </summary>
        private readonly IRxParseDirectionService _rxParseDirectionService;

        /// <summary>
        /// Convenience constructor: it wires concrete services, with RxDrugService given null, so
        /// only the security service has to come from the caller.
        /// </summary>
        public SigwriterService(IDelegateSecurityService delegateSecurityService)
            : this(delegateSecurityService, new RxDosingService(), new RxDrugService(null), new PrescribeService(), new RxParsePharmacyInstructionsService(), new RxParseDirectionService())
        {
        }

        /// <summary>
        /// Stores the given services as they are; none is checked for null, so a null service fails
        /// only when a method that uses it runs.
        /// </summary>
        public SigwriterService(IDelegateSecurityService delegateSecurityService, IRxDosingService rxDosingService, IRxDrugService rxDrugService, IPrescribeService prescribeService, IRxParsePharmacyInstructionsService rxParsePharmacyInstructionsService, IRxParseDirectionService rxParseDirectionService)
        {
            _delegateSecurityService = delegateSecurityService;
            _rxDosingService = rxDosingService;
            _rxDrugService = rxDrugService;
            _prescribeService = prescribeService;
            _rxParsePharmacyInstructionsService = rxParsePharmacyInstructionsService;
            _rxParseDirectionService = rxParseDirectionService;
        }

        #region Public Methods

        /// <summary>
        /// Replaces the instruction's dose with one computed from the variable dosing
        /// configuration: the per-kg-per-day amount times weight, divided by doses per day,
        /// converted to the drug's unit and capped by the maximum. On success it writes
        /// DosageQuantity and DosageUnit and drops VariableDosing. Otherwise the dose stays cleared
        /// and every reason is stored in VariableDosing.CalculationErrors. VariableDosing must not
        /// be null, because it is read without a check.
        /// </summary>
        public void ApplyVariableDosing(PatientDosingDetailsDto patientDosingDetails, SigwriterResultsDto sigwriterResults)
        {
            // Clear the legacy stuff
            sigwriterResults.Instruction.DosageQuantity = null;
            // The dose is cleared before any check, so every failure path leaves the instruction
            // with no dose rather than with the previous one.
            sigwriterResults.Instruction.DosageUnit = null;
            // Collects every failing check instead of stopping at the first one, so a missing
            // frequency and a missing weight produce two messages together.
            List<string> CalculationMessages = new List<string>();

            SigwriterResultsDto.VariableDosingDto variableDosing = sigwriterResults.VariableDosing;

            // Null when there is no frequency, and 0 when the frequency has no doses per day and
            // its name is not recognized; hasTimesPerDay treats both as missing.
            decimal? timesPerDay = GetFrequencyTimesPerDay(sigwriterResults.Instruction.Frequency);
            bool hasTimesPerDay = timesPerDay.HasValue && timesPerDay.Value > 0;
            bool hasWeight = patientDosingDetails?.WeightInKg != null;
            // AgeInDays must be above zero; a null details object and a zero age both count as an
            // unknown age.
            bool hasAge = patientDosingDetails?.AgeInDays > 0;
            decimal? recommendedDoseAmount = null;
            decimal? maxDoseQuantity = null;
            Guid? unitId = null;

            // A null frequency and an unrecognized one get different messages, but both block the
            // calculation.
            if (sigwriterResults.Instruction.Frequency == null)
            {
                CalculationMessages.Add("Frequency is required");
            }
            else if (!hasTimesPerDay)
            {
                CalculationMessages.Add($"Unable to calculate DosesPerDay for frequency ({sigwriterResults.Instruction.Frequency?.Name})");
            }

            if (!hasWeight)
            {
                CalculationMessages.Add("The patient does not have a recorded weight");
            }

            if (!hasAge)
            {
                CalculationMessages.Add("Could not determine age of the patient");
            }
            else
            {
                // The range check is inclusive, so ages equal to MinAgeInDays or MaxAgeInDays are
                // accepted. Outside it no unit or amount is chosen, which blocks the calculation
                // below.
                if ((patientDosingDetails.AgeInDays < variableDosing.MinAgeInDays) || (patientDosingDetails.AgeInDays > variableDosing.MaxAgeInDays))
                {
                    CalculationMessages.Add("Patient age is out of range for this weight based dosing");
                }
                else
                {
                    // The dosing type Id doubles as the per-kg-per-day unit that selects one of
                    // the branches below.
                    unitId = variableDosing.VariableDosingTypeId;

                    maxDoseQuantity = variableDosing.DefaultMaximumDoseQuantity;
                    recommendedDoseAmount = variableDosing.DefaultDosingQuantity;
                    // Takes the first override whose inclusive age range contains the patient, and
                    // only its non-null values replace the defaults. Example: a default of 10 with
                    // a max of 500, and an override of 15 with a null max, give 15 and 500.
                    var ageOverride = variableDosing.Overrides?.FirstOrDefault(x =>
                        patientDosingDetails.AgeInDays >= x.MinAgeInDays &&
                        patientDosingDetails.AgeInDays <= x.MaxAgeInDays);

                    if (ageOverride != null)
                    {
                        if (ageOverride.OverrideDosingQuantity != null)
                        {
                            recommendedDoseAmount = ageOverride.OverrideDosingQuantity;
                        }

                        if (ageOverride.OverrideMaximumDoseQuantity != null)
                        {
                            maxDoseQuantity = ageOverride.OverrideMaximumDoseQuantity;
                        }
                    }

                    // With neither a default nor an override amount there is nothing to multiply,
                    // so the calculation below is skipped.
                    if (recommendedDoseAmount == null)
                    {
                        CalculationMessages.Add("Variable dosing quantity is missing");
                    }
                }
            }

            // All four inputs are needed. If any one is missing, the messages already collected
            // are the only result.
            if (hasTimesPerDay && hasWeight && hasAge && (recommendedDoseAmount != null && unitId != null))
            {
                decimal? calculatedDosageQuantity = null;
                Guid? calculatedDosageUnitId = null;
                decimal timesPerDayLocal = timesPerDay.Value;
                // Weight is cast to decimal so that all the dose arithmetic stays in decimal.
                decimal patientWeight = (decimal)patientDosingDetails.WeightInKg.Value;

                // Set by any recognized dosing unit, so "Unknown units" is reported only when none
                // matched, and not when the drug's unit could not be converted.
                bool isValidUnit = false;
                // mg/kg/day: ScaleFactorLocal is how many mg make one drug unit, and the per-dose
                // mg amount is divided by it. Tablets or capsules with an mg strength use the
                // strength; g uses 1000, mcg uses 0.001 and mg uses 1.
                if (unitId.Value == cyviRix.Prm.BusinessObject.SystemGuid.DosingCalculatorUnit_MgPerKgPerDay)
                {
                    isValidUnit = true;
                    decimal ScaleFactorLocal = 1;
                    // Solid forms convert only if the strength unit is exactly mg in any case and
                    // the strength parses as a positive number in the current culture. Otherwise
                    // they fall through to the unit checks, match none of g, mcg or mg, and end
                    // with the conversion message.
                    if ((sigwriterResults.Drug.UnitId == SystemGuid.MedicationUnit_Tablets ||
                            sigwriterResults.Drug.UnitId == SystemGuid.MedicationUnit_Capsules) &&
                            (string.Equals(sigwriterResults.Drug.StrengthUnits, "mg", StringComparison.InvariantCultureIgnoreCase)) &&
                            (decimal.TryParse(sigwriterResults.Drug.Strength, out var strengthValue) && strengthValue > 0))
                    {
                        // 1 unit = strengthValue mg
                        calculatedDosageUnitId = sigwriterResults.Drug.UnitId;
                        ScaleFactorLocal = strengthValue;
                    }
                    else if (sigwriterResults.Drug.UnitId == SystemGuid.MedicationUnit_Grams) // grams (g)
                    {
                        calculatedDosageUnitId = sigwriterResults.Drug.UnitId;
                        ScaleFactorLocal = 1000;
                    }
                    else if (sigwriterResults.Drug.UnitId == SystemGuid.MedicationUnit_Micrograms) // microgram (mcg), micro (mcg_us), micros (m)
                    {
                        calculatedDosageUnitId = sigwriterResults.Drug.UnitId;
                        ScaleFactorLocal = .001m;
                    }
                    else if (sigwriterResults.Drug.UnitId == SystemGuid.MedicationUnit_Milligrams) // milligram (mg)
                    {
                        calculatedDosageUnitId = sigwriterResults.Drug.UnitId;
                    }

                    if (calculatedDosageUnitId != null)
                    {
                        // Worked example: 10 mg/kg/day, 20 kg, twice a day, 250 mg tablets: 10 ×
                        // 20 = 200 mg a day, 200 / 2 = 100 mg a dose, and 100 / 250 = 0.4 tablets.
                        decimal dosageMilligrams = recommendedDoseAmount.Value * patientWeight;
                        decimal dosageMilligramsPerDose = dosageMilligrams / timesPerDayLocal;
                        calculatedDosageQuantity = dosageMilligramsPerDose / ScaleFactorLocal;
                    }
                    else
                    {
                        // No usable drug unit means calculatedDosageQuantity stays null, so no
                        // dose is written and this message is kept.
                        CalculationMessages.Add($"Unable to convert mg to the drug's unit ({sigwriterResults.Drug.UnitName})");
                    }
                }
                else if (unitId.Value == cyviRix.Prm.BusinessObject.SystemGuid.DosingCalculatorUnit_McgPerKgPerDay)
                {
                    // mcg/kg/day follows the same pattern with ScaleFactorLocal in mcg per drug
                    // unit: the strength for mcg tablets or capsules, 1000000 for g, 1000 for mg
                    // and 1 for mcg.
                    isValidUnit = true;
                    decimal ScaleFactorLocal = 1;
                    if ((sigwriterResults.Drug.UnitId == SystemGuid.MedicationUnit_Tablets ||
                            sigwriterResults.Drug.UnitId == SystemGuid.MedicationUnit_Capsules) &&
                            (string.Equals(sigwriterResults.Drug.StrengthUnits, "mcg", StringComparison.InvariantCultureIgnoreCase)) &&
                            (decimal.TryParse(sigwriterResults.Drug.Strength, out var strengthValue) && strengthValue > 0))
                    {
                        // 1 unit = strengthValue mcg
                        calculatedDosageUnitId = sigwriterResults.Drug.UnitId;
                        ScaleFactorLocal = strengthValue;
                    }
                    else if (sigwriterResults.Drug.UnitId == SystemGuid.MedicationUnit_Grams) // grams (g)
                    {
                        calculatedDosageUnitId = sigwriterResults.Drug.UnitId;
                        ScaleFactorLocal = 1000000;
                    }
                    else if (sigwriterResults.Drug.UnitId == SystemGuid.MedicationUnit_Micrograms) // microgram (mcg), micro (mcg_us), micros (m)
                    {
                        calculatedDosageUnitId = sigwriterResults.Drug.UnitId;
                    }
                    else if (sigwriterResults.Drug.UnitId == SystemGuid.MedicationUnit_Milligrams) // milligram (mg)
                    {
                        calculatedDosageUnitId = sigwriterResults.Drug.UnitId;
                        ScaleFactorLocal = 1000;
                    }

                    if (calculatedDosageUnitId != null)
                    {
                        // Here the local named dosageMilligrams holds micrograms. Example: 5
                        // mcg/kg/day, 12 kg, three times a day, mg drug unit: 60 / 3 = 20 mcg, and
                        // 20 / 1000 = 0.02 mg, which the one-decimal format below shows as 0.
                        decimal dosageMilligrams = recommendedDoseAmount.Value * patientWeight;
                        decimal dosageMilligramsPerDose = dosageMilligrams / timesPerDayLocal;
                        calculatedDosageQuantity = dosageMilligramsPerDose / ScaleFactorLocal;
                    }
                    else
                    {
                        CalculationMessages.Add($"Unable to convert mcg to the drug's unit ({sigwriterResults.Drug.UnitName})");
                    }
                }
                else if (unitId.Value == cyviRix.Prm.BusinessObject.SystemGuid.DosingCalculatorUnit_GPerKgPerDay)
                {
                    // g/kg/day: ScaleFactorLocal is grams per drug unit: the strength for g
                    // tablets or capsules, 1 for g, 0.000001 for mcg and 0.001 for mg.
                    isValidUnit = true;
                    decimal ScaleFactorLocal = 1;
                    if ((sigwriterResults.Drug.UnitId == SystemGuid.MedicationUnit_Tablets ||
                            sigwriterResults.Drug.UnitId == SystemGuid.MedicationUnit_Capsules) &&
                            (string.Equals(sigwriterResults.Drug.StrengthUnits, "g", StringComparison.InvariantCultureIgnoreCase)) &&
                            (decimal.TryParse(sigwriterResults.Drug.Strength, out var strengthValue) && strengthValue > 0))
                    {
                        // 1 unit = strengthValue g
                        calculatedDosageUnitId = sigwriterResults.Drug.UnitId;
                        ScaleFactorLocal = strengthValue;
                    }
                    else if (sigwriterResults.Drug.UnitId == SystemGuid.MedicationUnit_Grams) // grams (g)
                    {
                        calculatedDosageUnitId = sigwriterResults.Drug.UnitId;
                    }
                    else if (sigwriterResults.Drug.UnitId == SystemGuid.MedicationUnit_Micrograms) // microgram (mcg), micro (mcg_us), micros (m)
                    {
                        calculatedDosageUnitId = sigwriterResults.Drug.UnitId;
                        ScaleFactorLocal = 0.000001m;
                    }
                    else if (sigwriterResults.Drug.UnitId == SystemGuid.MedicationUnit_Milligrams) // milligram (mg)
                    {
                        calculatedDosageUnitId = sigwriterResults.Drug.UnitId;
                        ScaleFactorLocal = 0.001m;
                    }

                    if (calculatedDosageUnitId != null)
                    {
                        // Example: 0.1 g/kg/day, 30 kg, four times a day, mg unit: 3 g a day / 4 =
                        // 0.75 g a dose, and 0.75 / 0.001 = 750 mg.
                        decimal dosageMilligrams = recommendedDoseAmount.Value * patientWeight;
                        decimal dosageMilligramsPerDose = dosageMilligrams / timesPerDayLocal;
                        calculatedDosageQuantity = dosageMilligramsPerDose / ScaleFactorLocal;
                    }
                    else
                    {
                        CalculationMessages.Add($"Unable to convert g to the drug's unit ({sigwriterResults.Drug.UnitName})");
                    }
                }
                else if (unitId.Value == cyviRix.Prm.BusinessObject.SystemGuid.DosingCalculatorUnit_MlPerKgPerDay)
                {
                    // mL/kg/day needs no conversion: the result is in milliliters whatever the
                    // drug's own unit is. Example: 0.5 mL/kg/day, 16 kg, twice a day gives 4 mL a
                    // dose.
                    isValidUnit = true;
                    calculatedDosageUnitId = SystemGuid.MedicationUnit_Milliliters;
                    decimal dosageMilliliters = recommendedDoseAmount.Value * patientWeight;
                    decimal dosageMillilitersPerDose = dosageMilliliters / timesPerDayLocal;
                    calculatedDosageQuantity = dosageMillilitersPerDose;
                }

                // Both values are set only by a recognized dosing unit whose amount could be
                // expressed in the drug's unit.
                if (calculatedDosageQuantity != null && calculatedDosageUnitId != null)
                {
                    if (maxDoseQuantity != null)
                    {
                        // The cap is compared after conversion, in the drug's unit, so the maximum
                        // must be stated in that unit. Example: 0.4 tablets with a maximum of 0.25
                        // becomes 0.25.
                        if (calculatedDosageQuantity > maxDoseQuantity)
                        {
                            calculatedDosageQuantity = maxDoseQuantity;
                        }
                    }

                    // The format keeps at most one decimal and uses the current culture's
                    // separator: 0.44 gives "0.4" and 2.0 gives "2".
                    sigwriterResults.Instruction.DosageQuantity = $"{calculatedDosageQuantity:0.#}";
                    // Only the Id is filled; the unit's name and other display fields are left
                    // empty.
                    sigwriterResults.Instruction.DosageUnit = new MedicationUnitDto
                    {
                        Id = calculatedDosageUnitId,
                    };

                    //Set VS to NULL since we converted to legacy format.  We don't want to save the configuration.
                    sigwriterResults.VariableDosing = null;
                    // Returning here skips the error assignment below, which would otherwise act
                    // on the VariableDosing that was just set to null.
                    return;
                }
                else if (!isValidUnit)
                {
                    // The raw Guid is shown because no name is available for an unmatched dosing
                    // unit.
                    CalculationMessages.Add($"Unknown units for variable dosing: {unitId.Value}");
                }
            }

            // Replaces any earlier error list, and the instruction keeps the dose that was cleared
            // at the start.
            sigwriterResults.VariableDosing.CalculationErrors = CalculationMessages;
        }

        /// <summary>
        /// Returns the dose times the rounded-up number of doses over the instruction's days,
        /// without writing anything back.
        /// </summary>
        public decimal GetTotalQuantity(SigwriterResultsDto sigwriterResults)
        {
            return CalculateQuantity(sigwriterResults);
        }

        #endregion Public Methods

        #region Private Static Methods

        /// <summary>
        /// Total = dose amount × ceiling(doses per day × days). Example: dose "1/2", DosesPerDay 3,
        /// 7 days: 3 × 7 = 21 doses, and 0.5 × 21 = 10.5. A missing dose, frequency or day count
        /// counts as 0 and gives 0. Instruction must be non-null.
        /// </summary>
        private static decimal CalculateQuantity(SigwriterResultsDto sigwriterResults)
        {
            decimal doseAmount = GetDosageAmount(sigwriterResults);
            decimal dosesPerDay = GetDosesPerDay(sigwriterResults);
            int days = GetDays(sigwriterResults);

            // Despite its name, this holds the number of doses over the whole period. Rounding up
            // the count rather than the amount keeps whole administrations: DosesPerDay 2/7 over
            // 10 days is 2.857, which becomes 3. GetDosesPerDay reads only Frequency.DosesPerDay,
            // not the name-based parsing of GetFrequencyTimesPerDay.
            decimal dosePerDay = dosesPerDay * days;
            // Math.Ceiling runs in double, and the count is converted back to decimal before the
            // multiplication.
            return doseAmount * (decimal)Math.Ceiling((double)dosePerDay);
        }

        /// <summary>
        /// Decides whether a procedure may be linked: never for the web portal and external
        /// prescription types, and for all other types only when no sample was given.
        /// </summary>
        private static bool CanAssociateProcedure(SigWriterType sigType, bool isSampleGiven)
        {
            // ?        0 = Desktop EMR - Prescription
            // ?        1 = Desktop EMR - OTC
            // ?        2 = Web Portal - Simple Prescription
            // ?        3 = Web Portal - Simple OTC
            // ?        4 = Desktop EMR - UDS Prescription
            // ?        5 = Desktop EMR - UDS OTC
            // ?        6 = Web Portal - Desktop Medication
            // ?        7 = Web Portal - Simple Discontinue
            switch (sigType)
            {
                case SigWriterType.WebPortalSimplePrescription: // 2
                case SigWriterType.WebPortalSimpleOtc: // 3
                case SigWriterType.WebPortalDesktopMedication: // 6
                case SigWriterType.WebPortalSimpleDiscontinue: // 7
                case SigWriterType.WebPortalExternalPrescriptions: // 8
                    return false;
                default:
                    if (isSampleGiven)
                        return false;
                    break;
            }

            return true;
        }

        /// <summary>
        /// Only the two discontinue types block a pharmacy change; every other type allows it.
        /// </summary>
        private static bool CanChangePharmacy(SigWriterType sigType)
        {
            switch (sigType)
            {
                case SigWriterType.WebPortalSimpleDiscontinue:
                case SigWriterType.DesktopEmrDiscontinue:
                    return false;
            }

            return true;
        }

        #endregion Private Static Methods

        #region Public Interface Methods

        /// <summary>
        /// Links the medication to the procedure in dto when the sig type allows it and a non-empty
        /// id is given; an unknown id adds a validation message and leaves the link unchanged. In
        /// every other case the existing procedure link is cleared. A null medication does nothing.
        /// </summary>
        public void AssociateProcedure(ProcedureDto dto, SigWriterType sigType, bool isSampleGiven, MedicationSIG medication, List<ValidationResult> validationResults)
        {
            if (medication == null)
                return;

            if (dto != null && dto.ProcedureId != Guid.Empty && CanAssociateProcedure(sigType, isSampleGiven))
            {
                // The procedure is resolved in the medication's own context, so the assigned
                // ProcedureUid refers to a row found there.
                var proc = new ListProcedureFactory(medication.Context).FindObject(dto.ProcedureId);

                if (proc == null)
                {
                    validationResults.Add(new ValidationResult("Invalid ProcedureUid: " + dto.ProcedureId.ToString()));
                    return;
                }
                medication.ProcedureUid = proc.ProcedureUid;
                return;
            }

            // Reached for a null dto, an empty id, or a type or sample state that forbids
            // procedures.
            medication.Procedure = null;
        }

        /// <summary>
        /// End date = start + (fills × days − 1), where fills = refills + 1 and at least 1, so the
        /// start day counts as day one. Example: 2 refills of 30 days: 3 × 30 − 1 = 89 days after
        /// the start. Zero days gives the start date itself, a MinValue start returns MinValue, and
        /// the time of day is dropped.
        /// </summary>
        public DateTime CalculateSigEndDate(DateTime startDate, int refills, int days)
        {
            if (startDate > DateTime.MinValue)
            {
                int timesToFill = Math.Max(1, refills + 1);
                int daysToAdd = Math.Max(0, timesToFill * days - 1);
                return startDate.AddDays(daysToAdd).Date;
            }
            return DateTime.MinValue;
        }

        /// <summary>
        /// Sets the refill count and, when the instruction has both a start date and days,
        /// recomputes StopDate from them; a null count counts as no refills.
        /// </summary>
        public void UpdateRefillQuantity(SigwriterResultsDto sigwriterResults, short? refillQuantity)
        {
            if (sigwriterResults == null)
                return;

            sigwriterResults.RefillQuantity = refillQuantity;
            var sigwriterInstruction = sigwriterResults.Instruction;
            if (sigwriterInstruction == null)
                return;

            if (sigwriterInstruction.StartDate != null && sigwriterInstruction.Days != null)
            {
                sigwriterInstruction.StopDate =
                    CalculateSigEndDate(sigwriterInstruction.StartDate.Value, refillQuantity ?? 0, sigwriterInstruction.Days.Value);
            }
        }

        /// <summary>
        /// Builds an instruction from the medication's first SIG detail and its stored sig XML, and
        /// returns null when there is no detail. List-backed unit and frequency are kept as
        /// objects, while free-text ones are folded into the Post...Text strings.
        /// </summary>
        public SigwriterResultsDto.InstructionDto GetInstructionFromMedication(SigWriterType sigType, MedicationSIG medication)
        {
            var sigDetail = medication.FirstSIGDetail;
            if (sigDetail == null)
            {
                return null;
            }

            // True when the sig type allows the administered/sample mode and the sig is
            // administered; in that case the start and stop dates both come from the
            // administration time.
            bool isAdministeredSigButCanNotSetMode = CanSetMode(sigType) && medication.IsAdministered;
            DateTime? administeredDateTime = null;
            // AdministeredDateTime is read only when the column holds a value, so a database null
            // stays null here.
            if (!medication.IsDBNullValue(nameof(medication.AdministeredDateTime)))
                administeredDateTime = medication.AdministeredDateTime;

            var isLegacyPharmacyRefillMedication = false;
            var instruction = new SigwriterResultsDto.InstructionDto();
            // A legacy refill has no XML and no frequency, unit, quantity or route. For it the
            // dose, unit and frequency fields stay null, and the stored direction text is shown as
            // the start text.
            if (IsLegacyPharmacyRefillMedication(medication, sigDetail))
            {
                isLegacyPharmacyRefillMedication = true;

                // This could be a legacy pharmacy refill or the anomaly where a non-dangerous drug incorrectly has the refill flag. Either way, just display the free text
                // directions as they are.
                instruction.StartText = sigDetail.Direction;
            }

            // SigText parses the stored XML into named text boxes, and the Start, End and Post...
            // texts below come from it.
            var sigtext = new SigText(sigDetail.XML_SIG);

            instruction.Days = sigDetail.DurationNull;
            instruction.DosageQuantity = isLegacyPharmacyRefillMedication ? null : sigDetail.DosageQuantity;
            instruction.EndText = sigtext.tbEndText.Text;
            instruction.InternalNote = sigDetail.InternalNote;
            // Uses the injected service, while the private overload creates its own instance.
            instruction.PharmacyInstructions = _rxParsePharmacyInstructionsService.AutoScrubBenefitInPharmacyInstructions(sigDetail.Comment);
            instruction.PostDosageQuantityText = sigtext.tbPostDosage.Text;
            instruction.PostPrnText = sigtext.tbPostPRN.Text;
            instruction.PostRouteText = sigtext.tbPostRoute.Text;
            // For legacy refills this keeps the direction text set above instead of the XML start
            // text.
            instruction.StartText = isLegacyPharmacyRefillMedication ? instruction.StartText : sigtext.tbStartText.Text;
            instruction.TotalQuantity = sigDetail.Quantity;
            instruction.DosageUnit = isLegacyPharmacyRefillMedication ? null : GetDosageUnitFromMedication(medication);
            var dosageUnitTextSB = new StringBuilder();
            // A unit without an Id matched no list entry, so its name is moved into
            // PostDosageUnitText and the unit object is dropped. Example: the name "puffs" plus
            // the post-unit text "each" gives "puffs each".
            if (instruction.DosageUnit != null)
            {
                if (instruction.DosageUnit.Id == null)
                {
                    // Free Text Unit
                    if (!string.IsNullOrWhiteSpace(instruction.DosageUnit.Name))
                    {
                        dosageUnitTextSB.Append(instruction.DosageUnit.Name);
                    }
                    instruction.DosageUnit = null;
                }
            }

            // The post-unit text is appended after any free-text unit name, with a single space
            // only when both are present.
            if (!string.IsNullOrWhiteSpace(sigtext.tbPostUnit.Text))
            {
                if (dosageUnitTextSB.Length > 0)
                {
                    dosageUnitTextSB.Append(" ");
                }
                dosageUnitTextSB.Append(sigtext.tbPostUnit.Text);
            }
            instruction.PostDosageUnitText = dosageUnitTextSB.ToString();

            // Frequency follows the same rule as the unit: a list match stays an object, and free
            // text moves into PostFrequencyText.
            instruction.Frequency = isLegacyPharmacyRefillMedication ? null : GetFrequencyFromMedication(medication);
            var frequencyTextSB = new StringBuilder();
            if (instruction.Frequency != null)
            {
                if (instruction.Frequency.Id == null)
                {
                    // Free Text Frequency
                    if (!string.IsNullOrWhiteSpace(instruction.Frequency.Name))
                    {
                        frequencyTextSB.Append(instruction.Frequency.Name);
                    }
                    instruction.Frequency = null;
                }
            }

            if (!string.IsNullOrWhiteSpace(sigtext.tbPostFrequency.Text))
            {
                if (frequencyTextSB.Length > 0)
                {
                    frequencyTextSB.Append(" ");
                }
                frequencyTextSB.Append(sigtext.tbPostFrequency.Text);
            }
            instruction.PostFrequencyText = frequencyTextSB.ToString();

            // Dates are copied only when they are stored and the sig type allows setting them; the
            // UDS types leave both null.
            if (!sigDetail.IsDBNullValue(nameof(sigDetail.ItemStartDate)) && CanSetStartDate(sigType))
            {
                if (isAdministeredSigButCanNotSetMode)
                {
                    instruction.StartDate = administeredDateTime;
                }
                else
                {
                    instruction.StartDate = sigDetail.ItemStartDate;
                }
            }

            if (!sigDetail.IsDBNullValue(nameof(sigDetail.ItemStopDate)) && CanSetStopDate(sigType))
            {
                if (isAdministeredSigButCanNotSetMode)
                {
                    instruction.StopDate = administeredDateTime;
                }
                else
                {
                    instruction.StopDate = sigDetail.ItemStopDate;
                }
            }

            // No dosage unit or route is passed here, so the default Take action for oral tablets
            // and capsules is not produced on this path.
            instruction.Action = GetActionFromMedication(sigType, medication);
            var actionTextSB = new StringBuilder();

            if (!string.IsNullOrWhiteSpace(sigtext.tbPostAction.Text))
            {
                actionTextSB.Append(sigtext.tbPostAction.Text);
            }
            instruction.PostActionText = actionTextSB.ToString();

            // Wraps the instruction in a new results object for the legacy history import service.
            // The call's return value is not kept, so only changes made to the shared instruction
            // object carry over. The last flag is true when the sig row is newly added.
            _rxParseDirectionService.UpdateSigwriterResultsDtoForLegacyHxImport(new SigwriterResultsDto { Instruction = instruction }, medication, medication?.RowState == DataRowState.Added);

            return instruction;
        }

        /// <summary>
        /// Returns the download time only when the visit medication, its formulary XML and the time
        /// are all present; otherwise it returns null.
        /// </summary>
        public DateTime? GetSpecialtySureScriptsDownloadDateTimeFromMedication(RelVisitMedication rvm)
        {
            return rvm?.FormularyXML?.SpecialtySureScriptsDownloadDateTime.HasValue == true ? rvm.FormularyXML.SpecialtySureScriptsDownloadDateTime : null;
        }

        /// <summary>
        /// Never returns null despite the nullable type: it gives false when the sig type may not
        /// send Surescripts flags, when the link is missing, or when the status is not YES.
        /// </summary>
        public bool? GetSendIsSpecialtyFromMedication(SigWriterType sigType, RelVisitMedication rvm)
        {
            var canSend = CanSendSurescriptsFlags(sigType);
            return canSend && rvm != null && rvm.SpoStatus == RelVisitMedication.SpoStatuss.YES;
        }

        /// <summary>
        /// Same rule as GetSendIsSpecialtyFromMedication, applied to the prior authorization
        /// status.
        /// </summary>
        public bool? GetSendPriorAuthFromMedication(SigWriterType sigType, RelVisitMedication rvm)
        {
            var canSend = CanSendSurescriptsFlags(sigType);
            return canSend && rvm != null && rvm.ePAStatus == RelVisitMedication.ePAStatuss.YES;
        }

        /// <summary>
        /// Applies the same mode flags as GetSigwriterResultsFromMedication, so the pharmacy is
        /// hidden for administered or sample-given sigs and for types that cannot set one.
        /// </summary>
        public PharmacyDto GetPharmacyFromMedication(SigWriterType sigType, MedicationSIG medication)
        {
            var canEdit = CanSetMode(sigType);
            bool isAdministeredSigButCanNotSetMode = canEdit && medication.IsAdministered;
            // A sample counts only when the sig is not also administered, so administered takes
            // precedence.
            bool isAdminAndIsSampleGiven = canEdit && medication.IsSampleGiven && !isAdministeredSigButCanNotSetMode;
            return GetPharmacyFromMedication(medication, sigType, isAdministeredSigButCanNotSetMode, isAdminAndIsSampleGiven);
        }

        /// <summary>
        /// Returns the procedure only when CanAssociateProcedure allows it for this type and sample
        /// state.
        /// </summary>
        public ProcedureDto GetProcedureFromMedication(SigWriterType sigType, MedicationSIG medication)
        {
            var canEdit = CanSetMode(sigType);
            bool isAdministeredSigButCanNotSetMode = canEdit && medication.IsAdministered;
            bool isAdminAndIsSampleGiven = canEdit && medication.IsSampleGiven && !isAdministeredSigButCanNotSetMode;

            if (!CanAssociateProcedure(sigType, isAdminAndIsSampleGiven))
                return null;

            return GetProcedureFromMedication(medication);
        }

        /// <summary>
        /// Null when consent cannot be set for this type or drug, or when the sig has no consent
        /// info.
        /// </summary>
        public string GetMedicationConsentInfoSymptom(SigWriterType sigType, DrugDto drugDto, MedicationSIG medication)
        {
            var canSetConsent = CanSetConsent(sigType, drugDto);
            if (!canSetConsent)
                return null;

            return medication.MedicationConsentInfo?.Symptom;
        }

        /// <summary>
        /// Same consent gate as GetMedicationConsentInfoSymptom, applied to how the consent was
        /// discussed.
        /// </summary>
        public string GetMedicationConsentInfoHowDiscussed(SigWriterType sigType, DrugDto drugDto, MedicationSIG medication)
        {
            var canSetConsent = CanSetConsent(sigType, drugDto);
            if (!canSetConsent)
                return null;

            return medication.MedicationConsentInfo?.HowDiscussed;
        }

        /// <summary>
        /// Administered is reported only for types that allow the mode, so the web portal types
        /// always get false.
        /// </summary>
        public bool GetIsAdministered(SigWriterType sigType, MedicationSIG medication)
        {
            var canEdit = CanSetMode(sigType);
            return canEdit && medication.IsAdministered;
        }

        /// <summary>
        /// True only if the type and drug allow a monograph and the visit already has one for this
        /// sig.
        /// </summary>
        public bool GetIncludeMonograph(SigWriterType sigType, DrugDto drugDto, RelVisitMedication relVisitMedication)
        {
            var canIncludeMonograph = CanIncludeMonograph(sigType, drugDto);
            return canIncludeMonograph && relVisitMedication != null && GetIncludeMonographFromMedication(relVisitMedication);
        }

        /// <summary>
        /// Relies on enum order: types after DesktopEmrOtc are excluded except
        /// DesktopEmrDiscontinue, which leaves the desktop prescription, OTC and discontinue types.
        /// A missing drug or a MedId of 0 is rejected.
        /// </summary>
        public bool CanIncludeMonograph(SigWriterType sigType, DrugDto drug)
        {
            if (sigType > SigWriterType.DesktopEmrOtc &&
                sigType != SigWriterType.DesktopEmrDiscontinue)
                return false;

            if (drug == null || drug.MedId == 0)
                return false;

            return true;
        }

        /// <summary>
        /// True only for the two UDS types.
        /// </summary>
        private static bool CanSaveVariableDosing(SigWriterType sigType)
        {
            /*
            ?        0 = Desktop EMR - Prescription
            ?        1 = Desktop EMR - OTC
            ?        2 = Web Portal - Simple Prescription
            ?        3 = Web Portal - Simple OTC
            ?        4 = Desktop EMR - UDS Prescription
            ?        5 = Desktop EMR - UDS OTC
            ?        6 = Web Portal - Desktop Medication
            ?        7 = Web Portal - Simple Discontinue
            */

            switch (sigType)
            {
                case SigWriterType.DesktopEmrUdsPrescription:
                case SigWriterType.DesktopEmrUdsOtc:
                    return true;
                default:
                    return false;
            }
        }
        /// <summary>
        /// False for the simple web portal prescription and discontinue types and for both UDS
        /// types; every other type gets true, including enum members not listed here.
        /// </summary>
        public bool CanSendSurescriptsFlags(SigWriterType sigType)
        {
            switch (sigType)
            {
                case SigWriterType.WebPortalSimplePrescription:
                case SigWriterType.DesktopEmrUdsPrescription:
                case SigWriterType.DesktopEmrUdsOtc:
                case SigWriterType.WebPortalSimpleDiscontinue:
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Returns the stored author code unless the type or a given sample forbids it, with the
        /// same administered-over-sample precedence as the other getters.
        /// </summary>
        public string GetAuthorCode(SigWriterType sigType, MedicationSIG medication)
        {
            var canEdit = CanSetMode(sigType);
            bool isAdministeredSigButCanNotSetMode = canEdit && medication.IsAdministered;
            bool isAdminAndIsSampleGiven = canEdit && medication.IsSampleGiven && !isAdministeredSigButCanNotSetMode;

            if (!CanSetAuthorCode(sigType, isAdminAndIsSampleGiven))
                return null;

            return medication.AuthorCode;
        }

        /// <summary>
        /// False for types 2, 4, 5 and 7, and for any other type when a sample was given.
        /// </summary>
        private static bool CanSetAuthorCode(SigWriterType sigType, bool isSampleGiven)
        {
            switch (sigType)
            {
                case SigWriterType.WebPortalSimplePrescription: // 2
                case SigWriterType.DesktopEmrUdsPrescription: // 4
                case SigWriterType.DesktopEmrUdsOtc: // 5
                case SigWriterType.WebPortalSimpleDiscontinue: // 7
                    return false;
                default:
                    if (isSampleGiven)
                        return false;
                    break;
            }

            return true;
        }

        /// <summary>
        /// Consent applies only to types other than the simple web prescription and the UDS types,
        /// and only to a drug that requires it; a null drug gives false.
        /// </summary>
        public bool CanSetConsent(SigWriterType sigType, DrugDto drug)
        {
            if (sigType == SigWriterType.WebPortalSimplePrescription || sigType == SigWriterType.DesktopEmrUdsPrescription || sigType == SigWriterType.DesktopEmrUdsOtc)
                return false;

            if (drug == null)
                return false;

            if (!drug.RequiresConsent)
                return false;

            return true;
        }

        /// <summary>
        /// Problems and diagnoses are blocked for the UDS types and the simple discontinue type;
        /// being static, it is also usable without an instance.
        /// </summary>
        public static bool CanSetDxProblems(SigWriterType sigType)
        {
            if (sigType == SigWriterType.DesktopEmrUdsPrescription || sigType == SigWriterType.DesktopEmrUdsOtc || sigType == SigWriterType.WebPortalSimpleDiscontinue)
                return false;

            return true;
        }

        /// <summary>
        /// The administered/sample mode is available for every type except the web portal ones
        /// listed, and callers fold this into their administered and sample flags.
        /// </summary>
        private static bool CanSetMode(SigWriterType sigType)
        {
            switch (sigType)
            {
                case SigWriterType.WebPortalSimplePrescription: // 2
                case SigWriterType.WebPortalSimpleOtc: // 3
                case SigWriterType.WebPortalDesktopMedication: // 6
                case SigWriterType.WebPortalSimpleDiscontinue: // 7
                    return false;
            }
            return true;
        }

        private static bool CanSetPatienteRxEligibility(SigWriterType sigType)
        {
            switch (sigType)
            {
                case SigWriterType.WebPortalSimplePrescription: // 2
                case SigWriterType.DesktopEmrUdsPrescription: // 4
                case SigWriterType.DesktopEmrUdsOtc: // 5
                case SigWriterType.WebPortalSimpleDiscontinue: // 7
                    return false;
            }

            return true;
        }

        /// <summary>
        /// The pharmacy is blocked for types 2, 4 and 5, and whenever the sig is administered or a
        /// sample was given.
        /// </summary>
        private static bool CanSetPharmacy(SigWriterType sigType, bool isAdministered, bool isSampleGiven)
        {
            switch (sigType)
            {
                case SigWriterType.WebPortalSimplePrescription: // 2
                case SigWriterType.DesktopEmrUdsPrescription: // 4
                case SigWriterType.DesktopEmrUdsOtc: // 5
                    return false;
            }

            if (isAdministered)
                return false;

            if (isSampleGiven)
                return false;

            return true;
        }

        /// <summary>
        /// Only the UDS types cannot carry a prescriber.
        /// </summary>
        public bool CanSetPrescriber(SigWriterType sigType)
        {
            switch (sigType)
            {
                case SigWriterType.DesktopEmrUdsPrescription: // 4
                case SigWriterType.DesktopEmrUdsOtc: // 5
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Start and stop dates are withheld only for the UDS types, and both the read and the
        /// write paths check this.
        /// </summary>
        private static bool CanSetStartDate(SigWriterType sigType)
        {
            switch (sigType)
            {
                case SigWriterType.DesktopEmrUdsPrescription: // 4
                case SigWriterType.DesktopEmrUdsOtc: // 5
                    return false;
            }

            return true;
        }

        private static bool CanSetStopDate(SigWriterType sigType)
        {
            switch (sigType)
            {
                case SigWriterType.DesktopEmrUdsPrescription: // 4
                case SigWriterType.DesktopEmrUdsOtc: // 5
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Delegates to the security service; no state of this class is involved.
        /// </summary>
        public bool HasRxDiscontinueRights()
        {
            return _delegateSecurityService.HasRxDiscontinueRights();
        }

        /// <summary>
        /// Returns false, not null, when the specialty onboarding parameter is off or missing, the
        /// provider is unknown, or no provider directory exists for the site; only the repository
        /// call can yield null. isEnabled reports the parameter, which separates "disabled" from
        /// "not specialty".
        /// </summary>
        public bool? CheckIsSpecialty(Neo.Core.ObjectContext objectContext, string ndc, string rxnorm, Guid providerId, Guid? serviceSiteId, out bool isEnabled)
        {
            var parameter = objectContext.GetObjectFromTable<ListProductParameter>(SystemGuid.ProductParameterSpecialtyPatientOnboard, ObjectContext.LoadRules.ReadOnly);
            isEnabled = parameter?.BoolValue ?? false;

            //If specialty patient onboard is not enabled, then do not attempt to call the SPO service.  All medications will behave as neither specialty or non-specialty.
            if (!isEnabled)
                return false;

            var provider = new ProviderFactory(objectContext).FindObject(providerId);

            if (provider == null)
                return false;

            // A null service site is looked up as Guid.Empty.
            var directory = ProviderDirectory.GetProviderDirectory(provider, serviceSiteId ?? Guid.Empty);

            if (directory == null)
                return false;

            // The directory's SPI is the prescriber identifier passed to the repository check.
            string spi = directory.SPI;

            return SureScriptsRepository.CheckIsSpecialty(objectContext, ndc, rxnorm, spi);
        }

        /// <summary>
        /// Reads the same parameter as CheckIsSpecialty; a missing parameter means disabled.
        /// </summary>
        public bool CheckIsSpecialtyEnabled(Neo.Core.ObjectContext objectContext)
        {
            var parameter = objectContext.GetObjectFromTable<ListProductParameter>(SystemGuid.ProductParameterSpecialtyPatientOnboard, ObjectContext.LoadRules.ReadOnly);

            //If specialty patient onboard is not enabled, then do not attempt to call the SPO service.  All medications will behave as neither specialty or non-specialty.
            if (parameter == null)
                return false;

            return parameter.BoolValue;
        }

        /// <summary>
        /// Calls the repository directly when the caller already has the SPI, with no parameter or
        /// provider lookup.
        /// </summary>
        public bool? CheckIsSpecialtyMedication(Neo.Core.ObjectContext objectContext, string ndc, string rxnorm, string spi)
        {
            return SureScriptsRepository.CheckIsSpecialty(objectContext, ndc, rxnorm, spi);
        }

        /// <summary>
        /// True when the stored procedure returns any row for the drug. The provider's Uid is
        /// passed only when that provider exists and its UsePracticeSettingsMaintenaceDrugCls flag
        /// is false; otherwise Guid.Empty is passed. A MedId of 0 or below returns false without a
        /// query.
        /// </summary>
        public bool CheckMaintenanceDrugSettings(Neo.Core.ObjectContext objectContext, int medId, Guid providerId)
        {
            if (medId <= 0)
                return false;

            Guid providerUid = Guid.Empty;

            if (providerId != Guid.Empty)
            {
                var providerFactory = new ProviderFactory(objectContext);
                var provider = providerFactory.FindObject(providerId);
                if (provider != null && !provider.UsePracticeSettingsMaintenaceDrugCls)
                {
                    providerUid = providerId;
                }
            }

            IEntityObjectList objList = objectContext.FetchEntityList("FindMaintenanceDrugClsByMedID", "@medid", medId, "@ProviderUid", providerUid);

            return objList != null && objList.Count > 0;
        }

        /// <summary>
        /// True when the query returns any row; a MedId of 0 or below returns false without a
        /// query.
        /// </summary>
        public bool CheckHighRiskDrugSettings(Neo.Core.ObjectContext objectContext, int medId)
        {
            if (medId <= 0)
            {
                return false;
            }

            IEntityObjectList objList = objectContext.FetchEntityList("FindHighRiskDrugClsByMedID", "@medid", medId);

            return objList != null && objList.Count > 0;
        }

        /// <summary>Copies the sig and its details (always) without its diagnoses and problems.</summary>
        public void CloneMedicationSigObject(MedicationSIG oSource, MedicationSIG oTarget, bool cloneSigDetails = true)
        {
            CloneMedicationSigObject(oSource, oTarget, false, false);
        }

        /// <summary>
        /// Copies every mapped column except the audit, identity, eligibility, revision, creator
        /// and screening columns and the primary keys, then replaces the target's details with
        /// fresh copies of the source's details. Diagnosis and problem links are copied only when
        /// asked, and then only those still current on the patient's list. A null source does
        /// nothing, and the target must already exist.
        /// </summary>
        public void CloneMedicationSigObject(MedicationSIG oSource, MedicationSIG oTarget, bool cloneDx, bool cloneProblems)
        {
            if (oSource == null)
                return;

            var properties = new MedicationSIGMap();
            foreach (string column in properties.Columns)
            {
                // These columns are skipped so the target keeps its own identity, audit trail and
                // eligibility; the screening result is copied separately below.
                if (column.Equals(nameof(AggregateRoot.LastModifiedByUid)) ||
                    column.Equals(nameof(AggregateRoot.LastModifiedDate)) ||
                    column.Equals(nameof(AggregateRoot.UserDefined)) ||
                    column.Equals(nameof(MedicationSIGBase.MedicationSIGUid)) ||
                    column.Equals(nameof(MedicationSIGBase.PatienteRxEligibilityUid)) ||
                    column.Equals(nameof(MedicationSIGBase.IsRevised)) ||
                    column.Equals(nameof(MedicationSIGBase.CreatedBy)) ||
                    column.Equals(nameof(MedicationSIGBase.CreatedDateTime)) ||
                    column.Equals(nameof(MedicationSIGBase.DrugScreeningResult))
                    )
                    continue;

                bool getValue = true;
                // Primary key columns are skipped as well, so the target keeps its own key values.
                foreach (string value in properties.PrimaryKeyColumns)
                {
                    if (column.Equals(value))
                    {
                        getValue = false;
                        break;
                    }
                }
                if (getValue)
                    oTarget.SetProperty(column, oSource.GetProperty(column));
            }

            // DrugScreeningResult goes through CloneDrugScreeningResult instead of the plain
            // column copy above.
            oTarget.CloneDrugScreeningResult(oSource);

            // Delete any pre-existing SIGDetails
            if( oTarget.SIGDetailMedicationSIG.Count > 0 )
                oTarget.SIGDetailMedicationSIG.Clear( true );

            // Existing target details are cleared first, so cloning into a reused target leaves no
            // old rows beside the copies. Each copy gets a new Uid and points at the target.
            foreach (SIGDetail sigDetail in oSource.SIGDetailMedicationSIG)
            {
                var newSigDetail = CloneSigDetail(oTarget.Context, sigDetail);
                newSigDetail.MedicationSIGUid = oTarget.MedicationSIGUid;
                oTarget.SIGDetailMedicationSIG.Add(newSigDetail);
            }

            if (cloneDx || cloneProblems)
            {
                // The patient is found through the source sig's RelPatientMedication row. With no
                // such row or an empty patient, the list stays null and every link is copied
                // without the active check.
                var rpm = new RelPatientMedicationFactory(oSource.Context).FindFirst("MedicationSIGUid = {0}", oSource.MedicationSIGUid);

                // Only current history rows are fetched, once, and the diagnosis and problem
                // filters share them.
                IEntityObjectList<PatientProblemDiagnosisHistory> ppdhList = rpm != null && rpm.PatientUid != Guid.Empty ? new PatientProblemDiagnosisHistoryFactory(oSource.Context).Find("PatientUid = {0} AND IsCurrentHistoryRow = 1", rpm.PatientUid) : null;

                if (cloneDx)
                {
                    CloneRelMedicationDiagnosis(oSource, oTarget, ppdhList);
                }

                if (cloneProblems)
                {
                    CloneRelMedicationProblem(oSource, oTarget, ppdhList);
                }
            }
        }

        /// <summary>
        /// Copies each of the source sig's diagnosis links that has a non-empty ICD-10 code to the
        /// target, skipping codes that appear on the patient's list only as inactive or deleted.
        /// </summary>
        private static void CloneRelMedicationDiagnosis(MedicationSIG oSource, MedicationSIG oTarget, IEntityObjectList<PatientProblemDiagnosisHistory> ppdhList)
        {
            var allMedicationSigDx = new RelMedicationDiagnosisFactory(oSource.Context);
            var listOldMedicationSigDx = allMedicationSigDx.Find("MedicationSIGUid = {0}", oSource.MedicationSIGUid);

            foreach (RelMedicationDiagnosis medicationSigDx in listOldMedicationSigDx)
            {
                if (string.IsNullOrEmpty(medicationSigDx.Code10))
                    continue;

                //  This is an attempt to safeguard against the resurrection of historical problem records, rather than addressing the root cause, which, for various
                //  reasons, is difficult to recreate.  One issue we discovered is that it takes until the "background" transactions to persist any ph record updates.
                //  An added wrinkle is that MedicationSignatureComplete.aspx also calls this code and this code must work as documented if the SIG is being cloned
                //  during the creation of a ph activity from a prior prescribe.  >>>THIS IS NO TRUE.  >>>  WHEN FINISHING A RX WORKFLOW, YOU MUST CLEAR ANY DELETED DX / PROBLEMS,
                //  NEEDS ANOTHER TRANSACTION AFTER CLEARING DX / PROBLEMS THAT DELETED FROM THE PATIENT. <<< Hence the next set of ifs.

                if (ppdhList != null)
                {
                    // User has deleted a problem+diagnosis (the only delete allowed)

                    // For each cloned record, we'll make two passes checking the deleted list.  If there's is a Pph in the patients list that matches the Pph on the cloned record and
                    // both the delete and inactivedate values are set, then we'll skip the the next record

                    bool isActive = false;
                    // isActive means some matching row is active, and isInactive means some
                    // matching row is not. A code is skipped only when it matched and none of its
                    // matches were active. Example: rows [inactive, active] keep it, [deleted]
                    // drops it, and no matching row keeps it.
                    bool isInactive = false;
                    foreach (PatientProblemDiagnosisHistory dhProb in ppdhList)
                    {
                        // Diagnoses match on the ICD-10 code and only on rows whose IsPatientInput
                        // is false.
                        if (dhProb.Code10 == medicationSigDx.Code10 && !dhProb.IsPatientInput)
                        {
                            if (dhProb.IsDBNullValue(nameof(dhProb.InactiveDate)))
                            {
                                if ((dhProb.ProblemStatus?.ActiveStatus ?? false) && !dhProb.IsDelete)
                                {
                                    isActive = true;
                                    // Moves on to the next history row; the outer loop keeps
                                    // checking.
                                    continue;
                                }
                            }

                            // Reached for a row with an inactive date, a non-active or missing
                            // status, or the delete flag.
                            isInactive = true;
                        }
                    }

                    if (!isActive && isInactive)
                    {
                        continue;
                    }
                }

                // A new link row with a new Uid is created in the target's context and pointed at
                // the target sig.
                var relMedicationDiagnosisFactory = new RelMedicationDiagnosisFactory(oTarget.Context);
                var relMedicationDiagnosis = relMedicationDiagnosisFactory.CreateObject(Guid.NewGuid());

                relMedicationDiagnosis.MedicationSIGUid = oTarget.MedicationSIGUid;
                relMedicationDiagnosis.DisplayOrder = medicationSigDx.DisplayOrder;
                relMedicationDiagnosis.Inactive = medicationSigDx.Inactive;
                relMedicationDiagnosis.IsDelete = medicationSigDx.IsDelete;
                relMedicationDiagnosis.MapTo(medicationSigDx);
            }
        }

        /// <summary>
        /// Copies problem links with a non-empty DiseaseUid from source to target. It uses the same
        /// active/inactive rule as the diagnosis copy, but matches on DiseaseUid and on rows whose
        /// IsPatientInput is true.
        /// </summary>
        private static void CloneRelMedicationProblem(MedicationSIG oSource, MedicationSIG oTarget, IEntityObjectList<PatientProblemDiagnosisHistory> ppdhList)
        {
            var allMedicationSigProblem = new RelMedicationProblemFactory(oSource.Context);
            var listOldMedicationSigProblem = allMedicationSigProblem.Find("MedicationSIGUid = {0}", oSource.MedicationSIGUid);

            foreach (var medicationSigProblem in listOldMedicationSigProblem)
            {
                if (medicationSigProblem.DiseaseUid != System.Guid.Empty)
                {
                    // We must skip this cloned medication problem if it's been deleted from the patients problem/diagnosis list.
                    if (ppdhList != null)
                    {
                        // For each cloned record, we'll make two passes checking the deleted list.  If there's is a Pph in the patients list that matches the Pph on the cloned record and
                        // both the delete and inactivedate values are set, then we'll skip the the next record

                        bool isActive = false;
                        // Same two flags as in the diagnosis copy: skip only when matches exist
                        // and all of them are inactive or deleted.
                        bool isInactive = false;
                        foreach (PatientProblemDiagnosisHistory dhProb in ppdhList)
                        {
                            if (dhProb.DiseaseUid == medicationSigProblem.DiseaseUid && dhProb.IsPatientInput)
                            {
                                if (dhProb.IsDBNullValue(nameof(dhProb.InactiveDate)))
                                {
                                    if ((dhProb.ProblemStatus?.ActiveStatus ?? false) && !dhProb.IsDelete)
                                    {
                                        isActive = true;
                                        continue;
                                    }
                                }

                                isInactive = true;
                            }
                        }

                        if (!isActive && isInactive)
                        {
                            continue;
                        }
                    }

                    // We'll clone it now
                    if (medicationSigProblem != null)
                    {
                        // No code fields are copied, because a problem link carries only
                        // DiseaseUid, order and flags.
                        var relMedicationProblemFactory = new RelMedicationProblemFactory(oTarget.Context);
                        var relMedicationProblem = relMedicationProblemFactory.CreateObject(Guid.NewGuid());

                        relMedicationProblem.MedicationSIGUid = oTarget.MedicationSIGUid;
                        relMedicationProblem.DiseaseUid = medicationSigProblem.DiseaseUid;
                        relMedicationProblem.DisplayOrder = medicationSigProblem.DisplayOrder;
                        relMedicationProblem.Inactive = medicationSigProblem.Inactive;
                        relMedicationProblem.IsDelete = medicationSigProblem.IsDelete;
                    }
                }
            }
        }

        /// <summary>
        /// Creates a new detail with a new Uid in the given context and copies every mapped column
        /// except the audit columns, the owning sig Uid and the primary keys; the caller sets
        /// MedicationSIGUid. The copied pharmacy comment is then scrubbed.
        /// </summary>
        private static SIGDetail CloneSigDetail(ObjectContext context, SIGDetail source)
        {
            var sigDetailFactory = new SIGDetailFactory(context);
            var newSigDetail = sigDetailFactory.CreateObject(Guid.NewGuid());
            var sigDetailMap = new SIGDetailMap();
            foreach (string column in sigDetailMap.Columns)
            {
                if (column.Equals(nameof(AggregateRoot.LastModifiedByUid)) ||
                    column.Equals(nameof(AggregateRoot.LastModifiedDate)) ||
                    column.Equals(nameof(AggregateRoot.UserDefined)) ||
                    column.Equals(nameof(SIGDetail.MedicationSIGUid))
                    )
                    continue;

                bool getValue = true;
                foreach (string value in sigDetailMap.PrimaryKeyColumns)
                {
                    if (column.Equals(value))
                    {
                        getValue = false;
                        break;
                    }
                }
                if (getValue)
                    newSigDetail.SetProperty(column, source.GetProperty(column));
            }

            // A new service instance is created here because this method is static and cannot
            // reach the injected one.
            newSigDetail.Comment = new RxParsePharmacyInstructionsService().AutoScrubBenefitInPharmacyInstructions(newSigDetail.Comment);

            return newSigDetail;
        }

        /// <summary>
        /// Converts a dose amount: teaspoons, tablespoons and fluid ounces to milliliters, grams to
        /// milligrams (× 1000) and micrograms to milligrams (÷ 1000); any other unit is returned
        /// unchanged. Example: 2 tablespoons gives 29.5735296. DosageUnit must be non-null, and the
        /// caller in this class invokes it only after ShouldConvertToMl has found a teaspoon,
        /// tablespoon or ounce unit.
        /// </summary>
        private static decimal ConvertToCommonUnit(SigwriterResultsDto sigwriterResults, decimal originalAmount)
        {
            decimal retVal;
            var unitId = sigwriterResults.Instruction.DosageUnit.Id;

            if (unitId == SystemGuid.MedicationUnit_Teaspoons) // teaspoon
            {
                retVal = 4.92892159m * originalAmount;
            }
            else if (unitId == SystemGuid.MedicationUnit_Tablespoons) // tablespoon
            {
                retVal = 14.7867648m * originalAmount;
            }
            else if (unitId == SystemGuid.MedicationUnit_Oz) // fluid oz
            {
                retVal = 29.57m * originalAmount;
            }
            else if (unitId == SystemGuid.MedicationUnit_Grams) // grams (g, gm, gram, grams)
            {
                retVal = 1000m * originalAmount;
            }
            else if (unitId == SystemGuid.MedicationUnit_Micrograms) // microgram (mcg), micro (mcg_us), micros (m)
            {
                retVal = originalAmount / 1000;
            }
            else
            {
                retVal = originalAmount;
            }

            return retVal;
        }

        /// <summary>
        /// Lists active providers who can sign prescriptions and have a user record, sorted by last
        /// and first name and optionally capped at maxRows, then keeps only those the current user
        /// may prescribe as. For drug history with no cap, active providers that cannot sign or
        /// whose user is inactive follow, up to 1000.
        /// </summary>
        public List<Provider> GetAuthorizedPrescriberList(ObjectContext objectContext, SigWriterType sigType, int? maxRows = null)
        {
            var fetchSpec = new FetchSpecification<Provider>(objectContext)
            {
                SortOrderings = new []{ new PropertyComparer("Person.LastName"), new PropertyComparer("Person.FirstName") },
                Spans = new [] { nameof(Provider.Person) }
            };

            FluentDynamicQualifier qualifier = new FluentDynamicQualifier()
                .AppendCondition(nameof(Provider.Inactive), false);

            // CanSignRx is given as a column name string; together with the UserPRM inner join, it
            // excludes providers without a user row.
            qualifier.AppendCondition("CanSignRx", true);

            var userPrmJoin = new FetchSpecificationJoin("UserPRM", Qualifier.Format("Provider.PersonUid = UserPRM.PersonUid"), isOuterJoin: false);
            fetchSpec.Joins = new[] { userPrmJoin };

            fetchSpec.Qualifier = qualifier.Qualifier;

            // FetchLimit applies before the permission filter, so fewer than maxRows providers may
            // come back.
            if (maxRows != null)
            {
                fetchSpec.FetchLimit = maxRows.Value;
            }

            var list = fetchSpec.GetObjects();

            var returnList = new List<Provider>();

            //Check whether the current user has rights to sign as the provider, if Drug Histories, always allow
            bool canSignAsProvider = sigType == SigWriterType.DesktopEmrDrugHistory || sigType == SigWriterType.WebPortalExternalPrescriptions;

            // The drug history and external prescription types skip the delegate check, and all
            // other types need CanCreatePrescriptionAsEmrProvider to pass for each provider.
            foreach (var item in list)
            {
                if (canSignAsProvider || _delegateSecurityService.CanCreatePrescriptionAsEmrProvider(item))
                {
                    returnList.Add(item);
                }
            }

            // The second block is not permission-filtered and is sorted on its own, so the
            // combined list is two name-sorted runs rather than one.
            if (sigType == SigWriterType.DesktopEmrDrugHistory && maxRows == null) // Only show recent prescribers first and the rest of the list in case of dropdown
            {
                fetchSpec = new FetchSpecification<Provider>(objectContext)
                {
                    SortOrderings = new[] { new PropertyComparer("Person.LastName"), new PropertyComparer("Person.FirstName") },
                    Spans = new[] { nameof(Provider.Person) },
                };
                qualifier = new FluentDynamicQualifier()
                    .AppendCondition(nameof(Provider.Inactive), false);
                var viewProviderJoin = new FetchSpecificationJoin("ViewProvider", Qualifier.Format("Provider.PersonUid = ViewProvider.PersonUid AND (Provider.CanSignRx = 0 OR ViewProvider.IsActiveUser = 0)"), isOuterJoin: false);

                fetchSpec.Joins = new[] { viewProviderJoin };
                fetchSpec.Qualifier = qualifier.Qualifier;
                fetchSpec.FetchLimit = 1000;

                var provList = fetchSpec.GetObjects();

                foreach (var item in provList)
                    returnList.Add(item);
            }
            return returnList;
        }

        private static MedicationCategoryDto GetCategoryFromMedication(MedicationSIG medication)
        {
            var localCategory = medication.MedicationCategory;
            if (localCategory != null)
            {
                return new MedicationCategoryDto
                {
                    DisplayOrder = localCategory.DisplayOrder,
                    ExternalID = localCategory.ExternalID,
                    Id = localCategory.MedicationCategoryUid,
                    Name = localCategory.Name,
                    Notes = localCategory.Notes,
                };
            }
            return null;
        }

        /// <summary>
        /// Null days count as 0, so a quantity is computed only when days are set.
        /// </summary>
        private static int GetDays(SigwriterResultsDto sigwriterResults)
        {
            return (int)(sigwriterResults.Instruction.Days ?? 0);
        }

        /// <summary>
        /// Returns the patient's pharmacy matching currentPharmacyUid among those whose pharmacy is
        /// active, or else the first by DisplayOrder. Returns null for no patient or no active
        /// pharmacy.
        /// </summary>
        public ListPharmacy GetDefaultPharmacy(Neo.Core.ObjectContext oc, Patient patient, Guid currentPharmacyUid)
        {
            if (patient == null)
                return null;

            var pharmFS = new FetchSpecification<PatientPharmacy>(oc);
            pharmFS.AddSortOrdering(nameof(PatientPharmacy.DisplayOrder), SortDirection.Ascending);
            pharmFS.AddSpan(nameof(PatientPharmacy.ListPharmacy));
            pharmFS.Qualifier = Qualifier.Format("PatientUid = {0} AND Pharmacy.Inactive = {1}", patient.PersonUid, false);
            var patientPharmacies = pharmFS.GetObjects();

            if (patientPharmacies.Count == 0)
                return null;

            var patientPharmacy = patientPharmacies.FirstOrDefault(x => x.PharmacyUid == currentPharmacyUid);

            if (patientPharmacy == null)
                patientPharmacy = patientPharmacies[0];

            return patientPharmacy.Pharmacy;
        }

        /// <summary>
        /// Picks the default prescriber from the visit's rendering provider, then the current user.
        /// Each is taken only if exactly one active provider matches and, outside drug history, it
        /// can sign, has a user record and passes the delegate check. Failing that, the authorized
        /// list is used: its only entry, else the rendering provider, else the current user, else
        /// null.
        /// </summary>
        public Provider GetDefaultProvider(Neo.Core.ObjectContext oc, Guid currentUserId, SigWriterType sigType, Visit visit)
        {
            var guidList = new List<Guid>();
            if (visit != null && visit.RenderingProviderUid != Guid.Empty)
                guidList.Add(visit.RenderingProviderUid);

            if (currentUserId != Guid.Empty)
                guidList.Add(currentUserId);

            foreach (var guid in guidList)
            {
                var fs = new FetchSpecification<Provider>(oc);
                fs.Spans = new[] { nameof(Provider.Person) };
                FluentDynamicQualifier qual = new FluentDynamicQualifier()
                    .AppendCondition(nameof(Provider.Inactive), false)
                    .AppendCondition(nameof(Provider.PersonUid), guid);

                // Drug history may name any active provider, so the signing and user-record
                // conditions are added only for other types.
                if (sigType != SigWriterType.DesktopEmrDrugHistory)
                {
                    qual.AppendCondition("CanSignRx", true);
                    var userPrmJoin = new FetchSpecificationJoin("UserPRM", Qualifier.Format("Provider.PersonUid = UserPRM.PersonUid"), isOuterJoin: false);
                    fs.Joins = new[] { userPrmJoin };
                }

                fs.Qualifier = qual.Qualifier;

                var provider = fs.GetObjects();

                if (provider.Count == 1)
                {
                    if (sigType == SigWriterType.DesktopEmrDrugHistory)
                    {
                        //Check whether the current user has rights to sign as the provider, if Drug Histories, always allow
                        return provider[0];
                    }
                    else if (_delegateSecurityService.CanCreatePrescriptionAsEmrProvider(provider[0]))
                    {
                        return provider[0];
                    }
                }
            }

            // For drug history at most 2 rows are fetched, which still separates the one-entry
            // case from the rest; other types fetch all.
            var prescribersFetch = GetAuthorizedPrescriberList(oc, sigType, sigType != SigWriterType.DesktopEmrDrugHistory ? null : (int?)2);

            if (prescribersFetch.Count == 0)
                return null;

            if (prescribersFetch.Count == 1)
                return prescribersFetch[0];

            // With several candidates, a rendering provider that is in the list wins over the
            // current user.
            if (visit != null)
            {
                var renderingProvider = prescribersFetch.FirstOrDefault(x => x.PersonUid == visit.RenderingProviderUid);
                if (renderingProvider != null)
                    return renderingProvider;
            }

            var currentUser = prescribersFetch.FirstOrDefault(x => x.PersonUid == currentUserId);

            return currentUser;
        }

        /// <summary>
        /// Fills only IncludeMonograph and Procedure; a missing link or sig returns an otherwise
        /// empty results object. IncludeMonograph is read straight from the visit, without the type
        /// and drug check that GetIncludeMonograph applies.
        /// </summary>
        public SigwriterResultsDto GetDesktopSigwriterResults(SigWriterType sigType, RelVisitMedication relVisitMedication)
        {
            var sigwriterResults = new SigwriterResultsDto();
            var medSig = relVisitMedication?.MedicationSIG;
            if (medSig == null)
                return sigwriterResults;

            var canEdit = CanSetMode(sigType);
            bool isAdministeredSigButCanNotSetMode = canEdit && medSig.IsAdministered;
            bool isAdminAndIsSampleGiven = canEdit && medSig.IsSampleGiven && !isAdministeredSigButCanNotSetMode;

            sigwriterResults.IncludeMonograph = GetIncludeMonographFromMedication(relVisitMedication);
            sigwriterResults.Procedure = CanAssociateProcedure(sigType, isAdminAndIsSampleGiven) ? GetProcedureFromMedication(medSig) : null;

            return sigwriterResults;
        }

        /// <summary>
        /// Parses the dose text as a whole-number fraction "a/b" or as a decimal: "1/2" gives 0.5,
        /// while "1/2/3", "1.5/2" or plain text give 0. When the quantity unit is milliliter and
        /// the dose unit is teaspoon, tablespoon or ounce, the amount is then converted, so "2"
        /// teaspoons gives 9.85784318.
        /// </summary>
        private static decimal GetDosageAmount(SigwriterResultsDto sigwriterResults)
        {
            decimal doseAmount;
            var doseQuantityString = sigwriterResults.Instruction.DosageQuantity;
            if (string.IsNullOrEmpty(doseQuantityString))
            {
                doseAmount = 0;
            }
            else
            {
                var multiQuantityParts = doseQuantityString.Split(new[] { '/' });
                if (multiQuantityParts.Length > 1)
                {
                    if (multiQuantityParts.Length == 2 && int.TryParse(multiQuantityParts[0], out int d1) && int.TryParse(multiQuantityParts[1], out int d2))
                    {
                        doseAmount = (decimal)d1 / (decimal)d2;
                    }
                    else
                    {
                        // unparseable
                        doseAmount = 0;
                    }
                }
                else if (!decimal.TryParse(doseQuantityString, out doseAmount))
                {
                    doseAmount = 0;
                }
            }

            if (ShouldConvertToMl(sigwriterResults))
            {
                doseAmount = ConvertToCommonUnit(sigwriterResults, doseAmount);
            }

            return doseAmount;
        }

        /// <summary>
        /// Builds a unit from the first detail's unit text. A matching list entry replaces the name
        /// and fills the Id; without a match the Id stays null, which callers read as free text.
        /// Blank text returns null.
        /// </summary>
        private static MedicationUnitDto GetDosageUnitFromMedication(MedicationSIG medication)
        {
            var unitString = medication.FirstSIGDetail?.DosageUnit;
            if (string.IsNullOrWhiteSpace(unitString))
                return null;

            var unit = new MedicationUnitDto
            {
                Name = unitString,
                PatientInstructions = unitString,
            };

            var listUnit = medication.FirstSIGDetail.GetDosageUnit();
            if (listUnit != null)
            {
                unit.DisplayOrder = listUnit.DisplayOrder;
                unit.ExternalID = listUnit.ExternalID;
                unit.Id = listUnit.MedicationUnitUid;
                unit.Name = listUnit.Name;
                unit.Notes = listUnit.Notes;
                unit.PatientInstructions = listUnit.PatientInstructions;
                unit.PrescriptionText = listUnit.PrescriptionText;
            }
            return unit;
        }

        /// <summary>
        /// Reads only the list-backed DosesPerDay, so a free-text or unlisted frequency counts as
        /// 0.
        /// </summary>
        private static decimal GetDosesPerDay(SigwriterResultsDto sigwriterResults)
        {
            return sigwriterResults.Instruction.Frequency?.DosesPerDay ?? 0;
        }

        /// <summary>
        /// Same pattern as the unit: the detail's frequency text is enriched from the list entry
        /// when one is found, including DosesPerDay and NumericValue, which otherwise stay null.
        /// </summary>
        private static MedicationFrequencyDto GetFrequencyFromMedication(MedicationSIG medication)
        {
            var frequencyString = medication.FirstSIGDetail?.Frequency;
            if (string.IsNullOrWhiteSpace(frequencyString))
                return null;

            var frequency = new MedicationFrequencyDto
            {
                Name = frequencyString,
                PatientInstructions = frequencyString,
            };

            var listFrequency = medication.FirstSIGDetail.GetFrequency();
            if (listFrequency != null)
            {
                frequency.DisplayOrder = listFrequency.DisplayOrder;
                frequency.DosesPerDay = listFrequency.DosesPerDayNull;
                frequency.ExternalID = listFrequency.ExternalID;
                frequency.Id = listFrequency.MedicationFrequencyUid;
                frequency.Name = listFrequency.Name;
                frequency.Notes = listFrequency.Notes;
                frequency.NumericValue = listFrequency.NumericValueNull;
                frequency.PatientInstructions = listFrequency.PatientInstructions;
            }

            return frequency;
        }

        /// <summary>
        /// With stored action text, returns that text enriched from the list when found. With none,
        /// returns the list's Take action only for desktop prescriptions with an oral route and a
        /// tablet or capsule unit, both with Ids, and no free-form text in the sig; otherwise null.
        /// </summary>
        private static MedicationActionDto GetActionFromMedication(SigWriterType sigType, MedicationSIG medication, MedicationUnitDto dosageUnit=null, MedicationRouteDto route=null)
        {
            if (medication.FirstSIGDetail == null)
                return null;

            var actionString = medication.FirstSIGDetail.Action;
            if (string.IsNullOrWhiteSpace(actionString))
            {
                if (sigType == SigWriterType.DesktopEmrPrescription && route != null && route.Id.HasValue && dosageUnit != null && dosageUnit.Id.HasValue && route.Id.Value == SystemGuid.MedicationRoute_Oral && (dosageUnit.Id.Value == SystemGuid.MedicationUnit_Tablets || dosageUnit.Id.Value == SystemGuid.MedicationUnit_Capsules) && !medication.FirstSIGDetail.HasFreeFormTextInSig())
                {
                    // For Oral Tablets and Capsules, Return Take action.
                    // Exclude only if Free Form Text is there (Mainly because sig parsing fails to complete if this has any issue, we are conservative here)
                    var action = new ListMedicationActionFactory(medication.Context).FindObject(SystemGuid.MedicationAction_Take);
                    if (action != null)
                    {
                        var actionDto = new MedicationActionDto
                        {
                            DisplayOrder = action.DisplayOrder,
                            ExternalID = action.ExternalID,
                            Id = action.MedicationActionUid,
                            Name = action.Name,
                            Notes = action.Notes
                        };
                        return actionDto;
                    }
                }

                return null;
            }

            var dto = new MedicationActionDto { Name = actionString };
            var obj = medication.FirstSIGDetail.GetAction();
            if (obj != null)
            {
                dto.DisplayOrder = obj.DisplayOrder;
                dto.ExternalID = obj.ExternalID;
                dto.Id = obj.MedicationActionUid;
                dto.Name = obj.Name;
                dto.Notes = obj.Notes;
            }

            return dto;
        }

        /// <summary>
        /// Doses per day: the list value when it is set, otherwise derived from the name. Known
        /// abbreviations come first; names shaped Q&lt;n&gt;H give 24 / n (Q8H gives 3, Q12H gives
        /// 2); QW, QWK, Q7D, BIW, TIW and QOD give 1/7, 2/7, 3/7 and 0.5. Unknown names give 0, and
        /// a null frequency gives null.
        /// </summary>
        public decimal? GetFrequencyTimesPerDay(MedicationFrequencyDto frequency)
        {
            if (frequency == null)
            {
                return null;
            }

            if (frequency.DosesPerDay != null)
            {
                return frequency.DosesPerDay;
            }

            var timesPerDay = 0.0m;
            var frequencyName = frequency.Name;
            if ((frequency.DosesPerDay ?? 0) == 0)
            {
                if ((timesPerDay = TranslateFrequencyTextToDosePerDay(frequencyName)) == 0)
                {
                    // Accepts only 3 or 4 characters starting with Q and ending with H, so one or
                    // two characters sit between them; longer forms such as Q120H are not parsed.
                    if (frequencyName != null && frequencyName.Length <= 4 && frequencyName.Length > 2 && frequencyName.ToUpper().StartsWith("Q") && frequencyName.Substring(frequencyName.Length - 1, 1).ToUpper() == "H")
                    {
                        var hourString = frequencyName.Substring(1, frequencyName.Length - 2);
                        // A non-numeric middle such as "QAH" leaves 0, and so does an hour count
                        // of 0, which avoids dividing by zero.
                        if (!int.TryParse(hourString, out int hours))
                        {
                            hours = 0;
                            timesPerDay = 0;
                        }

                        if (hours > 0)
                        {
                            timesPerDay = 24.0m / hours;
                        }
                    }

                    // Runs even after the Q<n>H rule, but none of these names ends in H, so the
                    // two never conflict. The long decimals are 1/7, 2/7 and 3/7 at decimal
                    // precision.
                    switch (frequencyName?.ToUpper())
                    {
                        case "QW":
                        case "QWK":
                        case "Q7D":
                            timesPerDay = 0.1428571428571428571428571429m;
                            break;
                        case "BIW":
                            timesPerDay = 0.2857142857142857142857142857m;
                            break;
                        case "TIW":
                            timesPerDay = 0.4285714285714285714285714286m;
                            break;
                        case "QOD":
                            timesPerDay = 0.5m;
                            break;
                    }
                }
            }

            return timesPerDay;
        }

        private static MedicationFundingSourceDto GetFundingSourceFromMedication(MedicationSIG medication)
        {
            var localFundingSource = medication.MedicationFundingSource;
            if (localFundingSource != null)
            {
                return new MedicationFundingSourceDto
                {
                    DisplayOrder = (int)localFundingSource.DisplayOrder,
                    ExternalID = localFundingSource.ExternalID,
                    Id = localFundingSource.MedicationFundingSourceUid,
                    Name = localFundingSource.Name,
                    Notes = localFundingSource.Notes
                };
            }
            return null;
        }

        /// <summary>
        /// True when the visit has a patient monograph form for this sig; the link must be
        /// non-null.
        /// </summary>
        private static bool GetIncludeMonographFromMedication(RelVisitMedication relVisitMedication)
        {
            VisitEduForm visitMonograph = Visit.GetPatientMonograph(relVisitMedication.VisitUid, relVisitMedication.MedicationSIG);

            return visitMonograph != null;
        }

        /// <summary>
        /// Private form used when building full results. Beyond the public form's work, it resolves
        /// the route held in sigwriterResults (free text moves into PostRouteText, and legacy
        /// refills clear it), takes administered dates from sigwriterResults, passes unit and route
        /// to the action lookup, and returns the parsed XML for variable dosing. The legacy history
        /// import is left to the caller.
        /// </summary>
        private static SigwriterResultsDto.InstructionDto GetInstructionFromMedication(SigWriterType sigType, MedicationSIG medication, SigwriterResultsDto sigwriterResults, out SigText parsedSigXml)
        {
            var sigDetail = medication.FirstSIGDetail;
            if (sigDetail == null)
            {
                parsedSigXml = null;
                return null;
            }

            var isLegacyPharmacyRefillMedication = false;
            var instruction = new SigwriterResultsDto.InstructionDto();
            if (IsLegacyPharmacyRefillMedication(medication, sigDetail))
            {
                isLegacyPharmacyRefillMedication = true;

                // This could be a legacy pharmacy refill or the anomaly where a non-dangerous drug incorrectly has the refill flag. Either way, just display the free text
                // directions as they are.
                instruction.StartText = sigDetail.Direction;
            }

            parsedSigXml = new SigText(sigDetail.XML_SIG);

            instruction.Days = sigDetail.DurationNull;
            instruction.DosageQuantity = isLegacyPharmacyRefillMedication ? null : sigDetail.DosageQuantity;
            instruction.EndText = parsedSigXml.tbEndText.Text;
            instruction.InternalNote = sigDetail.InternalNote;
            instruction.PharmacyInstructions = new RxParsePharmacyInstructionsService().AutoScrubBenefitInPharmacyInstructions(sigDetail.Comment);
            instruction.PostDosageQuantityText = parsedSigXml.tbPostDosage.Text;
            instruction.PostPrnText = parsedSigXml.tbPostPRN.Text;
            instruction.StartText = isLegacyPharmacyRefillMedication ? instruction.StartText : parsedSigXml.tbStartText.Text;
            instruction.TotalQuantity = sigDetail.Quantity;

            // For legacy refills the route is cleared on the shared results object, not only
            // locally.
            sigwriterResults.Route = isLegacyPharmacyRefillMedication ? null : sigwriterResults.Route;
            var routeTextSB = new StringBuilder();
            if (sigwriterResults.Route != null)
            {
                if (sigwriterResults.Route.Id == null)
                {
                    // Free Text Route
                    if (!string.IsNullOrWhiteSpace(sigwriterResults.Route.Name))
                    {
                        routeTextSB.Append(sigwriterResults.Route.Name);
                    }
                    // A free-text route is removed from the results as well, leaving only its text
                    // in PostRouteText.
                    sigwriterResults.Route = null;
                }
            }

            if (!string.IsNullOrWhiteSpace(parsedSigXml.tbPostRoute.Text))
            {
                if (routeTextSB.Length > 0)
                {
                    routeTextSB.Append(" ");
                }
                routeTextSB.Append(parsedSigXml.tbPostRoute.Text);
            }
            instruction.PostRouteText = routeTextSB.ToString();

            instruction.DosageUnit = isLegacyPharmacyRefillMedication ? null : GetDosageUnitFromMedication(medication);
            var dosageUnitTextSB = new StringBuilder();
            if (instruction.DosageUnit != null)
            {
                if (instruction.DosageUnit.Id == null)
                {
                    // Free Text Unit
                    if (!string.IsNullOrWhiteSpace(instruction.DosageUnit.Name))
                    {
                        dosageUnitTextSB.Append(instruction.DosageUnit.Name);
                    }
                    instruction.DosageUnit = null;
                }
            }

            if (!string.IsNullOrWhiteSpace(parsedSigXml.tbPostUnit.Text))
            {
                if (dosageUnitTextSB.Length > 0)
                {
                    dosageUnitTextSB.Append(" ");
                }
                dosageUnitTextSB.Append(parsedSigXml.tbPostUnit.Text);
            }
            instruction.PostDosageUnitText = dosageUnitTextSB.ToString();

            instruction.Frequency = isLegacyPharmacyRefillMedication ? null : GetFrequencyFromMedication(medication);
            var frequencyTextSB = new StringBuilder();
            if (instruction.Frequency != null)
            {
                if (instruction.Frequency.Id == null)
                {
                    // Free Text Frequency
                    if (!string.IsNullOrWhiteSpace(instruction.Frequency.Name))
                    {
                        frequencyTextSB.Append(instruction.Frequency.Name);
                    }
                    instruction.Frequency = null;
                }
            }

            if (!string.IsNullOrWhiteSpace(parsedSigXml.tbPostFrequency.Text))
            {
                if (frequencyTextSB.Length > 0)
                {
                    frequencyTextSB.Append(" ");
                }
                frequencyTextSB.Append(parsedSigXml.tbPostFrequency.Text);
            }
            instruction.PostFrequencyText = frequencyTextSB.ToString();

            if (!sigDetail.IsDBNullValue(nameof(sigDetail.ItemStartDate)) && CanSetStartDate(sigType))
            {
                // Uses the results' administered flag, which the caller has already limited to
                // types that allow the mode.
                if (sigwriterResults.IsAdministered)
                {
                    instruction.StartDate = sigwriterResults.AdministeredDateTime;
                }
                else
                {
                    instruction.StartDate = sigDetail.ItemStartDate;
                }
            }

            if (!sigDetail.IsDBNullValue(nameof(sigDetail.ItemStopDate)) && CanSetStopDate(sigType))
            {
                if (sigwriterResults.IsAdministered)
                {
                    instruction.StopDate = sigwriterResults.AdministeredDateTime;
                }
                else
                {
                    instruction.StopDate = sigDetail.ItemStopDate;
                }
            }

            // The route and unit passed here are what is left after the free-text cleanup, so only
            // list-backed values can produce the default Take action.
            instruction.Action = GetActionFromMedication(sigType, medication, instruction.DosageUnit, sigwriterResults.Route);
            var actionTextSB = new StringBuilder();

            if (!string.IsNullOrWhiteSpace(parsedSigXml.tbPostAction.Text))
            {
                actionTextSB.Append(parsedSigXml.tbPostAction.Text);
            }
            instruction.PostActionText = actionTextSB.ToString();

            return instruction;
        }

        /// <summary>
        /// Sig-based test: no XML and a blank frequency, unit, quantity and route; null inputs give
        /// false. The DTO overload below applies a similar test to a results object.
        /// </summary>
        public static bool IsLegacyPharmacyRefillMedication(MedicationSIG medicationSig, SIGDetail sigDetail)
        {
            if (medicationSig == null || sigDetail == null)
            {
                return false;
            }

            var isLegacyPharmacyRefillMedication = sigDetail.XML_SIG == null &&
                                string.IsNullOrWhiteSpace(sigDetail.Frequency) &&
                                string.IsNullOrWhiteSpace(sigDetail.DosageUnit) &&
                                string.IsNullOrWhiteSpace(sigDetail.DosageQuantity) &&
                                string.IsNullOrWhiteSpace(medicationSig.Route);

            return isLegacyPharmacyRefillMedication;
        }

        private static MedicationManufacturerDto GetManufacturerFromMedication(MedicationSIG medication)
        {
            var localManufacturer = medication.MedicationMfr;
            if (localManufacturer != null)
            {
                return new MedicationManufacturerDto
                {
                    DisplayOrder = (int)localManufacturer.DisplayOrder,
                    ExternalID = localManufacturer.ExternalID,
                    Id = localManufacturer.MedicationMfrUid,
                    Name = localManufacturer.Name,
                    Notes = localManufacturer.Notes
                };
            }
            return null;
        }

        private static PatienteRxElgibilityDto GetPatienteRxEligibilityFromMedication(MedicationSIG medication)
        {
            var localPatienteRxElgibility = medication.PatienteRxEligibility;
            if (localPatienteRxElgibility != null)
            {
                return new PatienteRxElgibilityDto
                {
                    PatienteRxElgibilityUid = localPatienteRxElgibility.PatienteRxEligibilityUid,
                };
            }
            return null;
        }

        /// <summary>
        /// Hides the pharmacy when the sig has none, or when the type, administered or sample state
        /// forbids it; otherwise it maps the pharmacy to a DTO.
        /// </summary>
        private static PharmacyDto GetPharmacyFromMedication(MedicationSIG medication, SigWriterType sigType, bool isAdministered, bool isSampleGiven)
        {
            var localPharmacy = medication.Pharmacy;
            if (localPharmacy != null)
            {
                if (!CanSetPharmacy(sigType, isAdministered, isSampleGiven))
                    return null;

                return medication.Pharmacy.Map<PharmacyDto>();
            }

            return null;
        }

        /// <summary>
        /// Exposes only the PersonUid, and returns null when there is no provider or the type
        /// cannot set one. It is an instance method because CanSetPrescriber is one.
        /// </summary>
        private ProviderDto GetPrescriberFromMedication(MedicationSIG medication, SigWriterType sigType)
        {
            var localPrescriber = medication.Provider;
            if (localPrescriber != null)
            {
                if (!CanSetPrescriber(sigType))
                    return null;

                return new ProviderDto { Id = localPrescriber.PersonUid };
            }
            return null;
        }

        private static MedicationPrnReasonDto GetPrnReasonFromMedication(MedicationSIG medication)
        {
            var localPrnReason = medication.MedicationPRNReason;
            if (localPrnReason != null)
            {
                return new MedicationPrnReasonDto
                {
                    ExternalID = localPrnReason.ExternalID,
                    Id = localPrnReason.MedicationPRNReasonUid,
                    Name = localPrnReason.Name,
                    Notes = localPrnReason.Notes,
                    SnomedConceptId = localPrnReason.SnomedConceptID
                };
            }
            return null;
        }

        /// <summary>
        /// Finds the patient's current history row that matches all four keys, taking the highest
        /// Sequence when several match; an empty patient returns null.
        /// </summary>
        protected PatientProblemDiagnosisHistory FindProblemDiagnosisHistoryItem(Neo.Core.ObjectContext oc, Guid patientUid, Guid diseaseUid, string code9, string code10)
        {
            if (patientUid == Guid.Empty)
                return null;

            FetchSpecification fetchSpec = new FetchSpecification(typeof(PatientProblemDiagnosisHistory));

            DynamicQualifier qualifier = new DynamicQualifier();

            qualifier.AppendCondition(nameof(PatientProblemDiagnosisHistory.PatientUid), DynamicQualifier.ComparisonType.Equals, patientUid);
            qualifier.AppendCondition(nameof(PatientProblemDiagnosisHistory.DiseaseUid), DynamicQualifier.ComparisonType.Equals, diseaseUid);
            qualifier.AppendCondition(nameof(PatientProblemDiagnosisHistory.Code9), DynamicQualifier.ComparisonType.Equals, code9);
            qualifier.AppendCondition(nameof(PatientProblemDiagnosisHistory.Code10), DynamicQualifier.ComparisonType.Equals, code10);
            qualifier.AppendCondition(nameof(PatientProblemDiagnosisHistory.IsCurrentHistoryRow), true);
            fetchSpec.Qualifier = qualifier.Qualifer;

            var ppdhList = oc.GetObjects<PatientProblemDiagnosisHistory>(fetchSpec);
            ppdhList.Sort(nameof(PatientProblemDiagnosisHistory.Sequence), SortDirection.Descending);

            if (ppdhList != null && ppdhList.Count > 0)
            {
                return ppdhList[0];
            }

            return null;
        }

        /// <summary>
        /// Lists the sig's diagnosis links and, when includeProblems is set, its problem links as
        /// DTOs with their order and the matching history row's Uid. Links deleted or detached in
        /// memory, or whose history row is inactive, non-active or deleted, are left out. A link
        /// with no history row is kept with a Uid of Guid.Empty. Types barred by CanSetDxProblems
        /// get an empty list.
        /// </summary>
        public List<PatientProblemDiagnosisDto> GetProblemsFromMedication(MedicationSIG medication, SigWriterType sigType, bool includeProblems = true)
        {
            var problems = new List<PatientProblemDiagnosisDto>();
            if (CanSetDxProblems(sigType))
            {
                Guid patientUid = Guid.Empty;
                // The patient comes from the first visit link, or else from the sig's own visit.
                // With neither, patientUid stays empty and the history lookup returns null.
                if (medication.FirstRelVisitMedication != null && medication.FirstRelVisitMedication.Visit != null)
                {
                    patientUid = medication.FirstRelVisitMedication.Visit.PatientUid;
                }
                else if (medication.Visit != null)
                {
                    patientUid = medication.Visit.PatientUid;
                }

                foreach (RelMedicationDiagnosis relMedicationDiagnosis in medication.RelMedicationDiagnosisMedicationSIG)
                {
                    if (relMedicationDiagnosis.IsDeleted || relMedicationDiagnosis.IsDetached)
                        continue;

                    // Diagnoses are looked up by their code pair, with Guid.Empty as the disease.
                    var foundItem = FindProblemDiagnosisHistoryItem(medication.Context, patientUid, Guid.Empty, relMedicationDiagnosis.Code9, relMedicationDiagnosis.Code10);
                    
                    if (foundItem != null)
                    {
                        if (!foundItem.IsDBNullValue(nameof(foundItem.InactiveDate)))
                        {
                            continue;
                        }

                        if (!(foundItem.ProblemStatus?.ActiveStatus ?? false) || foundItem.IsDelete)
                        {
                            continue;
                        }
                    }

                    PatientProblemDiagnosisDto dto = new PatientProblemDiagnosisDto
                    {
                        Icd9Code = relMedicationDiagnosis.Code9,
                        Icd10Code = relMedicationDiagnosis.Code10,
                        IsProblem = false,
                        DisplayOrder = relMedicationDiagnosis.DisplayOrder,
                        Uid = foundItem != null? foundItem.PatientProblemDiagnosisHistoryUid : Guid.Empty,
                    };
                    problems.Add(dto);
                }

                if (includeProblems)
                {
                    foreach (RelMedicationProblem relMedicationProblem in medication.RelMedicationProblemMedicationSIG)
                    {
                        if (relMedicationProblem.IsDeleted || relMedicationProblem.IsDetached)
                            continue;

                        // Problems are looked up by disease, with null codes.
                        var foundItem = FindProblemDiagnosisHistoryItem(medication.Context, patientUid, relMedicationProblem.DiseaseUid, null, null);

                        if (foundItem != null)
                        {
                            if (!foundItem.IsDBNullValue(nameof(foundItem.InactiveDate)))
                            {
                                continue;
                            }

                            if (!(foundItem.ProblemStatus?.ActiveStatus ?? false) || foundItem.IsDelete)
                            {
                                continue;
                            }
                        }

                        PatientProblemDiagnosisDto dto = new PatientProblemDiagnosisDto
                        {
                            DiseaseId = relMedicationProblem.DiseaseUid,
                            IsProblem = true,
                            DisplayOrder = relMedicationProblem.DisplayOrder,
                            Uid = foundItem != null ? foundItem.PatientProblemDiagnosisHistoryUid : Guid.Empty,
                        };

                        problems.Add(dto);
                    }
                }
            }

            return problems;
        }

        /// <summary>
        /// Null when no procedure is linked.
        /// </summary>
        private static ProcedureDto GetProcedureFromMedication(MedicationSIG medication)
        {
            var localProcedure = medication.Procedure;
            if (localProcedure != null)
            {
                return new ProcedureDto
                {
                    Code = localProcedure.Code,
                    ProcedureCodeTypeName = localProcedure.ProcedureCodeTypeName,
                    ProcedureId = localProcedure.ProcedureUid,
                    ShortDescription = localProcedure.ShortDescription,
                };
            }
            return null;
        }

        /// <summary>
        /// Takes the route from the sig's text and enriches it from the route list when found. A
        /// null Id marks free text, which the private instruction builder moves into PostRouteText.
        /// </summary>
        private static MedicationRouteDto GetRouteFromMedication(MedicationSIG medication)
        {
            var routeString = medication.Route;
            if (string.IsNullOrWhiteSpace(routeString))
                return null;

            var route = new MedicationRouteDto
            {
                Name = routeString,
                PatientInstructions = routeString,
            };

            var listRoute = medication.GetRoute();
            if (listRoute != null)
            {
                route.DisplayOrder = listRoute.DisplayOrder;
                route.ExternalID = listRoute.ExternalID;
                route.Id = listRoute.MedicationRouteUid;
                route.Name = listRoute.Name;
                route.Notes = listRoute.Notes;
                route.PatientInstructions = listRoute.PatientInstructions;
            }
            return route;
        }

        private static MedicationSiteDto GetSiteFromMedication(MedicationSIG medication)
        {
            var localSite = medication.MedicationSite;
            if (localSite != null)
            {
                return new MedicationSiteDto
                {
                    DisplayOrder = (int)localSite.DisplayOrder,
                    ExternalID = localSite.ExternalID,
                    Id = localSite.MedicationSiteUid,
                    Name = localSite.Name,
                    Notes = localSite.Notes
                };
            }
            return null;
        }

        private static UnitOfMeasureDto GetUnitOfMeasureFromMedication(MedicationSIG medication)
        {
            return GetUnitOfMeasure(medication.SIGQuantityUnitOfMeasure);
        }

        /// <summary>
        /// Looks the unit up by Id in the given context and maps it; an unknown Id gives null.
        /// </summary>
        private static UnitOfMeasureDto GetUnitOfMeasure(ObjectContext oc, Guid sigQuantityUnitOfMeasureId)
        {
            return GetUnitOfMeasure(new ListSIGQuantityUnitOfMeasureFactory(oc).FindObject(sigQuantityUnitOfMeasureId));
        }

        private static UnitOfMeasureDto GetUnitOfMeasure(ListSIGQuantityUnitOfMeasure sigQuantityUnitOfMeasure)
        {
            if (sigQuantityUnitOfMeasure != null)
            {
                return new UnitOfMeasureDto
                {
                    Code = sigQuantityUnitOfMeasure.Code,
                    Id = sigQuantityUnitOfMeasure.SIGQuantityUnitOfMeasureUid,
                    Name = sigQuantityUnitOfMeasure.Name,
                    NCtlCode = sigQuantityUnitOfMeasure.NCItCode,
                    Notes = sigQuantityUnitOfMeasure.Notes,
                    PrescriptionText = sigQuantityUnitOfMeasure.PrescriptionText
                };
            }
            return null;
        }

        /// <summary>
        /// Returns the results object saved in the workflow XML when the visit medication has a
        /// workflow status and a non-empty saved prescription; otherwise null.
        /// </summary>
        private SigwriterResultsDto GetVisitPrescriptionFromRxWorkflowXml(RelVisitMedication relVisitMedication)
        {
            SigwriterResultsDto sigwriterResults = null;
            if (relVisitMedication != null && relVisitMedication.RxWorkflowStatusUid != Guid.Empty && relVisitMedication.RxWorkflowXML != null && !string.IsNullOrEmpty(relVisitMedication.RxWorkflowXML.VisitPrescription))
            {
                sigwriterResults = _prescribeService.DeserializeVisitPrescriptionDto(relVisitMedication.RxWorkflowXML.VisitPrescription);
            }
            return sigwriterResults;
        }

        /// <summary>
        /// Creates the workflow XML holder if it is missing, then stores the serialized results; a
        /// null visit medication does nothing.
        /// </summary>
        private void SetVisitPrescriptionFromRxWorkflowXml(RelVisitMedication rvm, SigwriterResultsDto sigwriterResults)
        {
            if (rvm != null)
            {
                rvm.RxWorkflowXML ??= new RxWorkflowXmlProperty
                {
                    RefillStatus = null,
                    VisitPrescription = null,
                };
                rvm.RxWorkflowXML.VisitPrescription = _prescribeService.SerializeVisitPrescriptionDto(sigwriterResults);
            }
        }

        /// <summary>
        /// Builds the full results for a sig. A visit medication in a workflow with a saved
        /// prescription returns that snapshot as is and skips all rebuilding. Otherwise the sig
        /// comes from the visit link or else from medicationSig, and each field is read through the
        /// type's Can... rules; null when there is no sig.
        /// </summary>
        public SigwriterResultsDto GetSigwriterResultsFromMedication(ConsentParameters consentParams, SigWriterType sigType, RelVisitMedication relVisitMedication = null, MedicationSIG medicationSig = null)
        {
            if (relVisitMedication != null && relVisitMedication.RxWorkflowStatusUid != Guid.Empty)
            {
                var vpDto = GetVisitPrescriptionFromRxWorkflowXml(relVisitMedication);

                if (vpDto != null)
                {
                    return vpDto;
                }
            }

            var medSig = relVisitMedication != null ? relVisitMedication.MedicationSIG : medicationSig;

            if (medSig == null)
                return null;

            var drugDto = _rxDrugService.GetDrugFromMedicationSig(consentParams, medSig);
            var canSendSurescriptsFlags = CanSendSurescriptsFlags(sigType);
            var canSetConsent = CanSetConsent(sigType, drugDto);
            bool canEdit = CanSetMode(sigType);
            // Administered applies only where the type allows the mode, and a sample only where
            // the sig is not also administered; both flags feed several gates below.
            bool isAdministeredSigButCanNotSetMode = canEdit && medSig.IsAdministered;
            bool isAdminAndIsSampleGiven = canEdit && medSig.IsSampleGiven && !isAdministeredSigButCanNotSetMode;

            var sigwriterResults = new SigwriterResultsDto();

            // Read only when stored, so a database null stays null here.
            if (!medSig.IsDBNullValue(nameof(medSig.AdministeredDateTime)))
                sigwriterResults.AdministeredDateTime = medSig.AdministeredDateTime;

            sigwriterResults.AuthorCode = CanSetAuthorCode(sigType, isAdminAndIsSampleGiven) ? medSig.AuthorCode : null;
            sigwriterResults.Category = GetCategoryFromMedication(medSig);
            sigwriterResults.DispenseAsWritten = medSig.DispenseAsWritten;
            sigwriterResults.BrandMedicallyNecessary = medSig.BrandMedicallyNecessary;

            sigwriterResults.Drug = drugDto;

            if (!medSig.IsDBNullValue(nameof(medSig.ExpirationDate)))
                sigwriterResults.ExpirationDate = medSig.ExpirationDate;

            // Formulary results are never restored from the sig.
            sigwriterResults.FormularyResults = null;

            sigwriterResults.IncludeMonograph = CanIncludeMonograph(sigType, drugDto) && relVisitMedication != null && GetIncludeMonographFromMedication(relVisitMedication);

            sigwriterResults.Initials = medSig.Initials;

            sigwriterResults.IsAdministered = isAdministeredSigButCanNotSetMode;
            sigwriterResults.IsMaintenanclanleRiation = medSig.IsMaintenanceDrug;
            sigwriterResults.IsHighRiskMedication = medSig.IsHighRiskDrug;
            sigwriterResults.IsPrn = medSig.IsPRN;
            sigwriterResults.IsSampleGiven = isAdminAndIsSampleGiven;
            sigwriterResults.LotNumber = medSig.LotNumber;

            sigwriterResults.MedicationConsentInfoHowDiscussed = canSetConsent ? medSig.MedicationConsentInfo?.HowDiscussed : null;
            sigwriterResults.MedicationConsentInfoSymptom = canSetConsent ? medSig.MedicationConsentInfo?.Symptom : null;

            sigwriterResults.MedicationFundingSource = GetFundingSourceFromMedication(medSig);
            sigwriterResults.MedicationManufacturer = GetManufacturerFromMedication(medSig);
            sigwriterResults.MedicationSigUid = medSig.MedicationSIGUid;
            sigwriterResults.MedicationSite = GetSiteFromMedication(medSig);
            sigwriterResults.PatienteRxEligibility = GetPatienteRxEligibilityFromMedication(medSig);
            sigwriterResults.Pharmacy = GetPharmacyFromMedication(medSig, sigType, isAdministeredSigButCanNotSetMode, isAdminAndIsSampleGiven);
            sigwriterResults.Prescriber = GetPrescriberFromMedication(medSig, sigType);
            sigwriterResults.PrnReason = GetPrnReasonFromMedication(medSig);
            sigwriterResults.Problems = GetProblemsFromMedication(medSig, sigType);
            sigwriterResults.Procedure = CanAssociateProcedure(sigType, isAdminAndIsSampleGiven) ? GetProcedureFromMedication(medSig) : null;
            sigwriterResults.RefillQuantity = medSig.RefillQuantityNull;
            sigwriterResults.RelVisitMedicationId = relVisitMedication?.RelVisitMedicationUid;
            // Route must be set before the instruction is built, because the private builder may
            // move free text into PostRouteText and clear Route.
            sigwriterResults.Route = GetRouteFromMedication(medSig);
            sigwriterResults.ScreeningOverride = medSig.ReasonForOverrideScreening;
            sigwriterResults.ScreeningResult = medSig.DrugScreeningResult;


            sigwriterResults.SendIsSpecialty = canSendSurescriptsFlags && relVisitMedication != null && relVisitMedication.SpoStatus == RelVisitMedication.SpoStatuss.YES;
            if (relVisitMedication?.FormularyXML?.SpecialtySureScriptsDownloadDateTime.HasValue == true)
                sigwriterResults.SpecialtySureScriptsDownloadDateTime = relVisitMedication.FormularyXML.SpecialtySureScriptsDownloadDateTime;
            sigwriterResults.SendPriorAuth = canSendSurescriptsFlags && relVisitMedication != null && relVisitMedication.ePAStatus == RelVisitMedication.ePAStatuss.YES;
            sigwriterResults.UnitOfMeasure = GetUnitOfMeasureFromMedication(medSig);

            // Must come after IsAdministered and AdministeredDateTime, which the builder uses for
            // the dates; parsedSigXml is null when there is no detail.
            sigwriterResults.Instruction = GetInstructionFromMedication(sigType, medSig, sigwriterResults, out var parsedSigXml);
            // Reads the JSON configuration from the same parsed XML; with no detail it receives
            // null and returns null.
            sigwriterResults.VariableDosing = GetVariableDosingFromMedication(sigType, parsedSigXml);
            sigwriterResults.DrugWaste = medSig.DrugWaste;

            // The legacy history import service returns the results object used from here on, and
            // the flag marks a newly added sig row.
            sigwriterResults = _rxParseDirectionService.UpdateSigwriterResultsDtoForLegacyHxImport(sigwriterResults, medSig, medSig?.RowState == DataRowState.Added);

            return sigwriterResults;
        }
        /// <summary>
        /// Deserializes the variable dosing JSON stored in the sig XML. Blank or missing text gives
        /// null, and malformed JSON makes Json.NET throw.
        /// </summary>
        public SigwriterResultsDto.VariableDosingDto GetVariableDosingFromMedication(SigWriterType sigType, SigText parsedSigXml)
        {
            var variableDosingConfiguration = parsedSigXml?.tbVariableDosingConfiguration.Text;

            if (string.IsNullOrWhiteSpace(variableDosingConfiguration))
            {
                return null;
            }

            return JsonConvert.DeserializeObject<SigwriterResultsDto.VariableDosingDto>(variableDosingConfiguration);
        }
        
        /// <summary>
        /// Prepares results for a new prescription. It sets dates from today; clears author code,
        /// eligibility and screening; applies variable dosing; picks the default pharmacy and
        /// prescriber; defaults the unit of measure and dosage unit from the drug; fetches the
        /// schedule override; and computes a total quantity if none is given. Drug must be
        /// non-null, and a null results object does nothing.
        /// </summary>
        public void InitializeNewMedication(ObjectContext oc, Guid currentUserId, SigWriterType sigType, Guid patientId, Guid? visitId, SigwriterResultsDto sigwriterResults)
        {
            if (sigwriterResults == null)
                return;

            if (sigwriterResults.Instruction == null)
                sigwriterResults.Instruction = new SigwriterResultsDto.InstructionDto();

            sigwriterResults.AuthorCode = null;
            sigwriterResults.Instruction.StartDate = DateTime.Now.Date;
            // Uses the current refill count and days, with 1 day when unset, so with no refills
            // and no days the stop date equals the start date.
            sigwriterResults.Instruction.StopDate = CalculateSigEndDate(sigwriterResults.Instruction.StartDate.Value, sigwriterResults.RefillQuantity ?? 0, sigwriterResults.Instruction.Days ?? 1);

            sigwriterResults.PatienteRxEligibility = null;
            sigwriterResults.ScreeningOverride = null;
            sigwriterResults.ScreeningResult = null;

            Patient patient = oc.GetObjectFromTable<Patient>(patientId, ObjectContext.LoadRules.ReadOnly);
            // With no visit id no visit is loaded, and the patient-based lookups below are used.
            Visit visit = visitId != null ? oc.GetObjectFromTable<Visit>(visitId.Value, ObjectContext.LoadRules.ReadOnly) : null;

            if (sigwriterResults.VariableDosing != null)
            {
                // Weight and age come from the visit when one is loaded and otherwise from the
                // patient; ApplyVariableDosing then replaces the dose and may drop VariableDosing.
                PatientDosingDetailsDto patientDosingDetails = visit != null ? _rxDosingService.GetPatientDosingDetailsForVisit(oc, visitId.Value) : _rxDosingService.GetPatientDosingDetails(oc, patientId);
                ApplyVariableDosing(patientDosingDetails, sigwriterResults);
            }

            Guid pharmacyUid = sigwriterResults.Pharmacy?.Id ?? Guid.Empty;
            // The current pharmacy is kept if it is among the patient's active pharmacies;
            // otherwise the first by display order is chosen, and no patient or no pharmacy clears
            // it.
            ListPharmacy defaultPharmacy = GetDefaultPharmacy(oc, patient, pharmacyUid);
            if (defaultPharmacy == null)
            {
                sigwriterResults.Pharmacy = null;
            }
            else
            {
                sigwriterResults.Pharmacy = defaultPharmacy.Map<PharmacyDto>();
            }

            Provider defaultProvider = GetDefaultProvider(oc, currentUserId, sigType, visit);
            if (defaultProvider == null)
            {
                sigwriterResults.Prescriber = null;
            }
            else
            {
                sigwriterResults.Prescriber = new ProviderDto { Id = defaultProvider.PersonUid };
            }

            var drug = sigwriterResults.Drug;

            // Only an unset unit of measure is defaulted from the drug.
            if ((sigwriterResults.UnitOfMeasure == null || sigwriterResults.UnitOfMeasure.Id == Guid.Empty))
            {
                if (drug.UnitOfMeasureId != null)
                {
                    sigwriterResults.UnitOfMeasure = new UnitOfMeasureDto { Id = drug.UnitOfMeasureId.Value };
                }
            }

            // The schedule override uses the pharmacy chosen above, so this step must come after
            // the pharmacy default.
            if (drug.MedId != 0 && patientId != Guid.Empty)
                sigwriterResults.Drug.FederalDeaClassCode = this.GetRxScheduleOverride(oc, drug.MedId, sigwriterResults.Pharmacy?.Id ?? Guid.Empty, patientId);

            if (sigwriterResults.Instruction.DosageUnit == null || sigwriterResults.Instruction.DosageUnit.Id == Guid.Empty)
            {
                // DosageUnit is null at this point, so the legacy test below reduces to no
                // frequency, no dose quantity and no route; such a sig with start text gets no
                // default unit.
                if (drug.UnitId != null)
                {
                    // Only save the Dosage Unit from the drug if the start text is empty or if the StartText is not a legacy Pharmacy Refill.
                    // Dangerous Drugs that are Pharmacy Refills should not default the Dosage Unit.
                    if (string.IsNullOrWhiteSpace(sigwriterResults.Instruction.StartText) || !IsLegacyPharmacyRefillMedication(sigwriterResults))
                    {
                        sigwriterResults.Instruction.DosageUnit = new MedicationUnitDto() { Id = drug.UnitId.Value };
                    }
                }
            }

            //If a total quantity was not supplied and the user had indicated the need to calculate the total quantity required, we calculate the
            //Total Quantity value.
            if (string.IsNullOrEmpty(sigwriterResults.Instruction.TotalQuantity) || sigwriterResults.Instruction.TotalQuantity == "0")
            {
                // Runs last so that the dose from variable dosing and the defaulted dosage unit
                // are used; a zero result leaves the quantity empty. Example: dose 2, DosesPerDay
                // 2, 10 days gives 40.
                var totalQuantity = CalculateQuantity(sigwriterResults);
                if (totalQuantity > 0)
                    sigwriterResults.Instruction.TotalQuantity = totalQuantity.ToString();
            }
        }

        /// <summary>
        /// Calls the GetRxSchedule SQL function with the drug, pharmacy and patient as parameters
        /// and returns its scalar result as a string.
        /// </summary>
        public string GetRxScheduleOverride(Neo.Core.ObjectContext oc, int medId, Guid pharmacyId, Guid patientId)
        {
            var dataStoreCommand = new DataStoreCommand
            {
                CommandText = "SELECT dbo.GetRxSchedule(@medid, @pharmacyUid, @patientUid)",
                CommandType = CommandType.Text,
            };
            dataStoreCommand.AddParameter("@medid", medId);
            dataStoreCommand.AddParameter("@pharmacyUid", pharmacyId);
            dataStoreCommand.AddParameter("@patientUid", patientId);

            var results = oc.ExecuteScalar(dataStoreCommand);

            return results.ToString();
        }
        /// <summary>
        /// DTO-based legacy test: no frequency, no dosage unit, a blank dose quantity and no route.
        /// Unlike the sig-based test it cannot check for missing XML. A null DTO or instruction
        /// gives false.
        /// </summary>
        public static bool IsLegacyPharmacyRefillMedication(SigwriterResultsDto dto)
        {
            // Determining if the sig results represents a legacy pharmacy refill is surprisingly difficult so I centralized the logic here
            var instruction = dto?.Instruction;
            if (instruction == null)
            {
                return false;
            }

            var isLegacyPharmacyRefillMedication = instruction.Frequency == null &&
                                instruction.DosageUnit == null &&
                                string.IsNullOrWhiteSpace(instruction.DosageQuantity) &&
                                dto.Route == null;
            return isLegacyPharmacyRefillMedication;
        }

        //InitializeForChangeMedication:  Set Default Prescriber
        public void InitializeForChangeMedication(ObjectContext oc, Guid currentUserId, SigWriterType sigType, double quantityRemaining, Guid visitId, SigwriterResultsDto sigwriterResults)
        {
            if (sigwriterResults == null)
                return;

            // The remaining quantity becomes the total with invariant formatting, so 12.5 gives
            // "12.5" in any culture. Instruction must be non-null.
            sigwriterResults.Instruction.TotalQuantity = quantityRemaining.ToString(CultureInfo.InvariantCulture);
            sigwriterResults.Instruction.StartDate = DateTime.Now.Date;

            //Prefer current user as prescriber
            var provider = new ProviderFactory(oc).FindObject(currentUserId);

            // The current user is used whenever they are a provider who can sign, without the
            // delegate check that GetDefaultProvider applies.
            if (provider != null && provider.CanSignRx)
            {
                sigwriterResults.Prescriber = new ProviderDto { Id = provider.PersonUid };
            }
            else if (sigwriterResults.Prescriber == null)
            {
                //Fallback to default if prescriber was not set in source properties document.
                Visit visit = oc.GetObjectFromTable<Visit>(visitId, ObjectContext.LoadRules.ReadOnly);
                // An existing prescriber is kept, and only an empty one falls back to
                // GetDefaultProvider.
                Provider defaultProvider = GetDefaultProvider(oc, currentUserId, sigType, visit);
                if (defaultProvider == null)
                {
                    sigwriterResults.Prescriber = null;
                }
                else
                {
                    sigwriterResults.Prescriber = new ProviderDto { Id = defaultProvider.PersonUid };
                }
            }
        }

        /// <summary>
        /// Consent is required for every type except those listed, including enum members not named
        /// here.
        /// </summary>
        public bool IsConsentRequired(SigWriterType sigType)
        {
            switch (sigType)
            {
                case SigWriterType.WebPortalSimplePrescription: // 2
                case SigWriterType.WebPortalSimpleOtc: // 3
                case SigWriterType.DesktopEmrUdsPrescription: // 4
                case SigWriterType.DesktopEmrUdsOtc: // 5
                case SigWriterType.WebPortalDesktopMedication: // 6
                case SigWriterType.WebPortalSimpleDiscontinue: // 7
                case SigWriterType.DesktopEmrDiscontinue: // 9
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Syncs the sig's problem and diagnosis links with the given list: matched links get the
        /// new display order, missing ones are created, and links the list does not name are
        /// deleted. Entries that are null or have an empty Uid are skipped, and an unknown Uid adds
        /// a validation message and is skipped. Types barred by CanSetDxProblems change nothing.
        /// </summary>
        public void ProcessProblemChanges(SigWriterType sigType, MedicationSIG medication, List<PatientProblemDiagnosisDto> Problems, List<ValidationResult> validationResults)
        {
            if (!CanSetDxProblems(sigType))
                return;

            // Every existing link starts as a deletion candidate and is removed from these lists
            // when an entry matches it.
            List<Guid> oldProblemUids = medication.RelMedicationProblemMedicationSIG.Select(x => x.RelMedicationProblemUid).ToList();
            List<Guid> oldDiagnosisUids = medication.RelMedicationDiagnosisMedicationSIG.Select(x => x.RelMedicationDiagnosisUid).ToList();

            int currentDxDisplayOrder = 1;
            int currentProblemDisplayOrder = 1;
           
            var setDisplayOrder = true;
            // If every entry has display order 0, orders are renumbered from 1 in list order,
            // separately for problems and diagnoses; otherwise the given orders are used as they
            // are. Example: [problem 0, dx 0, problem 0] gives problems 1 and 2 and diagnosis 1.
            // An empty list keeps the given orders and deletes every link.
            var haveZeroDpos = Problems.Count(x => x.DisplayOrder == 0);
            if (haveZeroDpos > 0 && haveZeroDpos == Problems.Count)
            {
                setDisplayOrder = false;
            }
            foreach (PatientProblemDiagnosisDto dto in Problems)
            {
                if (dto == null || dto.Uid == Guid.Empty)
                    continue;

                PatientProblemDiagnosisHistoryFactory fact = new PatientProblemDiagnosisHistoryFactory(medication.Context);
                PatientProblemDiagnosisHistory obj = fact.FindObject(dto.Uid);

                if (obj == null)
                {
                    validationResults.Add(new ValidationResult("Invalid PatientProblemDiagnosisHistoryUid: " + dto.Uid.ToString()));
                    continue;
                }

                // Problems are matched to existing links by DiseaseUid, and diagnoses by both ICD
                // codes.
                if (obj.IsPatientProblem)
                {
                    RelMedicationProblem RelMedicationProblem = medication.RelMedicationProblemMedicationSIG.FindFirst("DiseaseUid = {0}", obj.DiseaseUid);
                    if (RelMedicationProblem != null)
                    {
                        if(setDisplayOrder)
                        {
                            if (RelMedicationProblem.DisplayOrder != dto.DisplayOrder)
                                RelMedicationProblem.DisplayOrder = dto.DisplayOrder;
                        }
                        else
                        {
                            if (RelMedicationProblem.DisplayOrder != currentProblemDisplayOrder)
                                RelMedicationProblem.DisplayOrder = currentProblemDisplayOrder;
                            currentProblemDisplayOrder++;
                        }

                        oldProblemUids.Remove(RelMedicationProblem.RelMedicationProblemUid);
                    }
                    else
                    {
                        RelMedicationProblemFactory RelMedicationProblemFactory = new RelMedicationProblemFactory(medication.Context);
                        RelMedicationProblem RelMedicationProblemObj = RelMedicationProblemFactory.CreateObject();
                        RelMedicationProblemObj.DiseaseUid = obj.DiseaseUid;
                        RelMedicationProblemObj.MedicationSIG = medication;
                        // New links follow the same order rule, and the post-increment uses up a
                        // number only in renumbering mode.
                        RelMedicationProblemObj.DisplayOrder = setDisplayOrder ? dto.DisplayOrder : currentProblemDisplayOrder++;
                    }
                }
                else
                {
                    RelMedicationDiagnosis RelMedicationDiagnosis = medication.RelMedicationDiagnosisMedicationSIG.FindFirst("Code9 = {0} AND Code10 = {1}", obj.Code9, obj.Code10);
                    if (RelMedicationDiagnosis != null)
                    {
                        if(setDisplayOrder)
                        {
                            if (RelMedicationDiagnosis.DisplayOrder != dto.DisplayOrder)
                                RelMedicationDiagnosis.DisplayOrder = dto.DisplayOrder;
                        }
                        else
                        {
                            if (RelMedicationDiagnosis.DisplayOrder != currentDxDisplayOrder)
                                RelMedicationDiagnosis.DisplayOrder = currentDxDisplayOrder;
                            currentDxDisplayOrder++;
                        }

                        oldDiagnosisUids.Remove(RelMedicationDiagnosis.RelMedicationDiagnosisUid);
                    }
                    else
                    {
                        RelMedicationDiagnosisFactory RelMedicationDiagnosisFactory = new RelMedicationDiagnosisFactory(medication.Context);
                        RelMedicationDiagnosis RelMedicationDiagnosisObj = RelMedicationDiagnosisFactory.CreateObject();
                        RelMedicationDiagnosisObj.Code9 = obj.Code9;
                        RelMedicationDiagnosisObj.Code10 = obj.Code10;
                        RelMedicationDiagnosisObj.CodeDescription = obj.CodeDescription;
                        RelMedicationDiagnosisObj.MedicationSIG = medication;
                        RelMedicationDiagnosisObj.DisplayOrder = setDisplayOrder ? dto.DisplayOrder : currentDxDisplayOrder++;
                    }
                }
            }

            // Links that no entry matched are deleted, which is how removals from the list reach
            // the sig.
            foreach (Guid guid in oldProblemUids)
            {
                var rel = medication.RelMedicationProblemMedicationSIG.FindFirst("RelMedicationProblemUid = {0}", guid);
                rel?.Delete();
            }

            foreach (Guid guid in oldDiagnosisUids)
            {
                var rel = medication.RelMedicationDiagnosisMedicationSIG.FindFirst("RelMedicationDiagnosisUid = {0}", guid);
                rel?.Delete();
            }
        }

        /// <summary>
        /// Writes the sig writer's results into the medication: its options, quantities, refills, pharmacy,
        /// procedure, problems and its one SIG detail with the directions, each as the sig type allows. The date,
        /// quantity and variable dosing checks are reported in the results, not thrown.
        /// </summary>
        public ValidationResults PopulateMedicationFromSigwriterResults(SigWriterType sigType, SigwriterResultsDto sigwriterResults, MedicationSIG medication, Guid currentUserId)
        {
            // Validation only records messages, and the writes below run even when a check fails.
            var validationResults = new List<ValidationResult>();
            var instruction = sigwriterResults.Instruction;
            ValidateDate(instruction?.StartDate, validationResults);
            ValidateDate(instruction?.StopDate, validationResults);
            // Total quantity is checked only when it is given.
            if (!string.IsNullOrEmpty(instruction?.TotalQuantity))
                ValidateTotalQuantity(instruction.TotalQuantity, validationResults);
            if (sigwriterResults.VariableDosing != null)
                ValidateVariableDosing(sigwriterResults.VariableDosing, validationResults);

            bool canSetMode = CanSetMode(sigType);
            // Same precedence as when reading: the mode applies only where the type allows it, and
            // a sample is dropped when the sig is administered.
            bool isAdministered = canSetMode && sigwriterResults.IsAdministered;
            bool isSampleGiven = canSetMode && sigwriterResults.IsSampleGiven && !isAdministered;
            medication.IsAdministered = isAdministered;
            medication.IsSampleGiven = isSampleGiven;
            // AdministeredDateTime is written only for an administered sig; otherwise the stored
            // value stays.
            if (isAdministered)
                medication.AdministeredDateTime = sigwriterResults.AdministeredDateTime;
            if (CanSetAuthorCode(sigType, isSampleGiven))
                medication.AuthorCode = sigwriterResults.AuthorCode;
            medication.DispenseAsWritten = sigwriterResults.DispenseAsWritten;
            medication.BrandMedicallyNecessary = sigwriterResults.BrandMedicallyNecessary;
            medication.IsPRN = sigwriterResults.IsPrn;
            medication.LotNumber = sigwriterResults.LotNumber;
            medication.Initials = sigwriterResults.Initials;
            medication.DrugWaste = sigwriterResults.DrugWaste;
            medication.ExpirationDate = sigwriterResults.ExpirationDate;
            // The cast keeps a null refill count as null.
            medication.RefillQuantityNull = (short?)sigwriterResults.RefillQuantity;
            medication.ReasonForOverrideScreening = sigwriterResults.ScreeningOverride;
            medication.DrugScreeningResult = sigwriterResults.ScreeningResult;
            // Missing lookups are written as Guid.Empty rather than left unchanged.
            medication.MedicationCategoryUid = sigwriterResults.Category?.Id ?? Guid.Empty;
            medication.MedicationFundingSourceUid = sigwriterResults.MedicationFundingSource?.Id ?? Guid.Empty;
            medication.MedicationMfrUid = sigwriterResults.MedicationManufacturer?.Id ?? Guid.Empty;
            medication.MedicationSiteUid = sigwriterResults.MedicationSite?.Id ?? Guid.Empty;
            medication.SIGQuantityUnitOfMeasureUid = sigwriterResults.UnitOfMeasure?.Id ?? Guid.Empty;
            // When the type or mode forbids a pharmacy, the stored pharmacy stays as it was.
            if (CanSetPharmacy(sigType, isAdministered, isSampleGiven))
                medication.PharmacyUid = sigwriterResults.Pharmacy?.Id ?? Guid.Empty;
            // AssociateProcedure checks the type again and clears the procedure when none is
            // given.
            if (CanAssociateProcedure(sigType, isSampleGiven))
                AssociateProcedure(sigwriterResults.Procedure, sigType, isSampleGiven, medication, validationResults);
            // A null list leaves the links unchanged, while an empty list removes them all.
            if (CanSetDxProblems(sigType) && sigwriterResults.Problems != null)
                ProcessProblemChanges(sigType, medication, sigwriterResults.Problems, validationResults);

            if (instruction != null)
            {
                var sigDetail = medication.FirstSIGDetail;
                // A sig without a detail gets one, placed first in display order and linked to
                // this sig.
                if (sigDetail == null)
                {
                    sigDetail = new SIGDetailFactory(medication.Context).CreateObject(Guid.NewGuid());
                    sigDetail.DisplayOrder = 1;
                    sigDetail.MedicationSIGUid = medication.MedicationSIGUid;
                }
                sigDetail.DosageQuantity = instruction.DosageQuantity;
                sigDetail.Quantity = instruction.TotalQuantity;
                sigDetail.DurationNull = (short?)instruction.Days;
                sigDetail.Comment = instruction.PharmacyInstructions;
                sigDetail.InternalNote = instruction.InternalNote;
                // Dates are stored without their time of day, and only when the type allows it and
                // a value is given; a null keeps the stored date.
                if (CanSetStartDate(sigType) && instruction.StartDate.HasValue)
                    sigDetail.ItemStartDate = instruction.StartDate.Value.Date;
                if (CanSetStopDate(sigType) && instruction.StopDate.HasValue)
                    sigDetail.ItemStopDate = instruction.StopDate.Value.Date;
                string directions;
                // CalculateDirections assembles the direction text from the free-text parts and
                // the chosen action, dose, unit, route, frequency and PRN values.
                SIGDetail.CalculateDirections(instruction.StartText, instruction.PostActionText, instruction.PostDosageQuantityText, instruction.PostDosageUnitText,
                    instruction.PostRouteText, instruction.PostFrequencyText, instruction.PostPrnText, instruction.EndText, instruction.Action?.Name,
                    instruction.DosageQuantity, instruction.DosageUnit?.Name, sigwriterResults.Route?.Name, instruction.Frequency?.Name, null,
                    sigwriterResults.IsPrn, sigwriterResults.PrnReason?.Name, out directions);
                sigDetail.Direction = directions;
                // Runs after the detail dates change so that the overall dates reflect them.
                SetOverallStartStopDates(medication);
            }

            return new ValidationResults(validationResults);
        }

        /// <summary>
        /// Sets the sig's overall stop date and every detail's stop date; dates before 1753 are
        /// written as null instead.
        /// </summary>
        public void SetEndDate(MedicationSIG medicationSig, DateTime stopDate)
        {
            // Day and month in the string are both 01, so the culture used to parse it does not
            // change the result.
            var isNullDate = stopDate < DateTime.Parse("01/01/1753");
            //Set the malformed overall stop date to null.
            if (isNullDate)
                medicationSig.SetProperty(nameof(medicationSig.OverallStopDate), null); //Cannot Set to Null due to legacy dates.
            else
                medicationSig.OverallStopDate = stopDate;

            //Some older data has the Sig DetailList null instead of empty until the file is opened for editing.
            if (medicationSig.SIGDetailMedicationSIG != null)
            {
                // A null detail list is skipped, and an empty one has nothing to update.
                foreach (SIGDetail sigD in medicationSig.SIGDetailMedicationSIG)
                {
                    sigD.ItemStopDate = stopDate;
                    if (isNullDate) //Set the malformed overall stop date to null.
                        sigD.SetProperty(nameof(sigD.ItemStopDate), null); //Cannot Set to Null.
                    else
                        sigD.ItemStopDate = stopDate;
                }
            }
        }

        /// <summary>
        /// Recomputes the overall start and stop dates from the details. Both are first set to null
        /// and written back only when GetOverallStartStopDates finds a value other than MinValue,
        /// so a sig with no detail dates ends with null dates.
        /// </summary>
        public void SetOverallStartStopDates(MedicationSIG medicationSig)
        {
            DateTime startDate = DateTime.MinValue, stopDate = DateTime.MinValue;

            // Ensure that we default to null before trying to recalculate the dates.
            medicationSig.SetProperty(nameof(medicationSig.OverallStartDate), null); //Cannot Set to Null due to legacy dates.
            medicationSig.SetProperty(nameof(medicationSig.OverallStopDate), null); //Cannot Set to Null due to legacy dates.

            medicationSig.GetOverallStartStopDates(ref startDate, ref stopDate);

            if (startDate != DateTime.MinValue)
            {
                medicationSig.OverallStartDate = startDate;
            }

            if (stopDate != DateTime.MinValue)
            {
                medicationSig.OverallStopDate = stopDate;
            }
        }

        /// <summary>
        /// True only when the quantity unit is milliliter and the dose unit is teaspoons,
        /// tablespoons or fluid ounces; for other units the dose amount is used as entered.
        /// </summary>
        private static bool ShouldConvertToMl(SigwriterResultsDto sigwriterResults)
        {
            if (sigwriterResults.UnitOfMeasure?.Id != SystemGuid.SIGQtyUOM_Milliliter)
                return false;

            var unitId = sigwriterResults.Instruction.DosageUnit?.Id;

            if (unitId == null)
                return false;

            if (unitId == SystemGuid.MedicationUnit_Teaspoons || unitId == SystemGuid.MedicationUnit_Tablespoons || unitId == SystemGuid.MedicationUnit_Oz)
                return true;

            return false;
        }

        /// <summary>
        /// Case-insensitive table of common abbreviations. Anything else, including null, gives 0,
        /// so the caller goes on to try the Q&lt;n&gt;H and weekly rules.
        /// </summary>
        private static decimal TranslateFrequencyTextToDosePerDay(string frequency)
        {
            switch (frequency?.ToUpper())
            {
                case "QD":
                case "HS":
                case "QAM":
                case "QPM":
                case "QHS":
                    return 1;
                case "BID":
                case "QAM&HS":
                    return 2;
                case "TID":
                    return 3;
                case "QID":
                    return 4;
                case "QH":
                    return 24; //qh= q1h= q1hour= q60min= q60m= q60minute
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Null dates pass, and other dates must fall within the years 1900 to 9998. The message
        /// shows the bound in the current culture's short date format.
        /// </summary>
        private static bool ValidateDate(DateTime? dateTime, List<ValidationResult> validationResults)
        {
            bool isValid = true;
            if (dateTime == null)
                return isValid;

            DateTime minAllowableDate = new DateTime(1900, 1, 1);
            DateTime maxAllowableDate = new DateTime(9998, 12, 31);

            if (dateTime < minAllowableDate)
            {
                validationResults.Add(new ValidationResult($"Dates must be after {minAllowableDate.ToShortDateString()}"));
                isValid = false;
            }
            else if (dateTime > maxAllowableDate)
            {
                validationResults.Add(new ValidationResult($"Dates must be before {maxAllowableDate.ToShortDateString()}"));
                isValid = false;
            }
            return isValid;
        }

        /// <summary>
        /// Empty text passes. Otherwise it must parse as a non-negative decimal in the current
        /// culture with at most 5 digits, counted on the invariant string without the point and,
        /// below 1, without the leading zero. Examples: "123.45" counts 5 and passes, "0.12345"
        /// counts 5 and passes, "12.3456" counts 6 and fails, and "100000" fails.
        /// </summary>
        public bool ValidateTotalQuantity(string quantity, List<ValidationResult> validationResults)
        {
            if (string.IsNullOrEmpty(quantity))
            {
                return true;
            }

            if (!decimal.TryParse(quantity, out decimal quantityValue))
            {
                validationResults.Add(new ValidationResult("Total Quantity must be a number"));
                return false;
            }

            if (quantityValue < 0)
            {
                validationResults.Add(new ValidationResult("Total Quantity can't be negative"));
                return false;
            }

            // The "G" format keeps a decimal's trailing zeros, so "1.500" counts 4 digits, not 2.
            string quantityString = quantityValue.ToString("G", CultureInfo.InvariantCulture);
            int length = quantityString.Length;
            if (quantityString.Contains("."))
            {
                length--; // decimals don't take up any characters in the database
                if (quantityValue < 1)
                {
                    length--; // leading decimals don't take up any character space in the database.  I.E. .123456 will be saved as .12345
                }
            }

            if (length > 5)
            {
                validationResults.Add(new ValidationResult("Total Quantity may not have more than 5 digits"));
                return false;
            }

            return true;
        }

        /// <summary>
        /// Checks only the default amount: a missing or negative amount adds a message and returns
        /// false, and a null configuration passes.
        /// </summary>
        public bool ValidateVariableDosing(SigwriterResultsDto.VariableDosingDto variableDosing, List<ValidationResult> validationResults)
        {
            if (variableDosing == null)
            {
                return true;
            }

            var isValid = true;

            if (variableDosing.DefaultDosingQuantity == null)
            {
                validationResults.Add(new ValidationResult("Variable Dosing Quantity must be a number"));
                isValid = false;
            }
            else if (variableDosing.DefaultDosingQuantity < 0)
            {
                validationResults.Add(new ValidationResult("Variable Dosing Quantity can't be negative"));
                isValid = false;
            }
            
            return isValid;
        }
        #endregion Private Static Methods
    }
}
