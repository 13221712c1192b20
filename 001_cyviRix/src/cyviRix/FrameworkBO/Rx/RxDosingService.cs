/*
 * Gathers a patient's age, height and weight for a dosing calculator, builds weight-based age
 * bands from dose-range rows, and renders dose-range rows as warning and explanation text. The
 * patient and visit lookups load observation values through ObservationValueFactory and hand them
 * to GetDosingDetailsFromValues, which picks out metric height and weight.
 * GetWeightBasedDoseRanges groups pediatric dose-range rows by age band, keeps a band only while
 * its rows agree on ingredient, route, disease and dose type, and merges adjacent bands with equal
 * doses. The other public methods take an NDD_DoseRangeChecking row and build text from it through
 * private helpers that scale ranges by weight or body surface area and format amounts. Apart from
 * constant strings, calls share no state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using AppService.Core.Exceptions;
using AppService.Core.Models.Dosing;
using Neo.Core;
using Neo.Extensions;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.Prm.BusinessObject;

namespace cyviRix.FrameworkBO.Rx
    {
    /// <summary>
    /// Business logic for the dosing calculator
    /// </summary>
    public class RxDosingService : IRxDosingService
        {
        /// <summary>
        /// Retrieves a standard set of patient pre-visit dosing information relevant for the
        /// use of the dosing calculator for a given visit.
        /// </summary>
        /// <param name="context">The current object context</param>
        /// <param name="visitId">The visit for which dosing information will be retrieved</param>
        /// <returns>An object populated with the dosing information for the visit</returns>
        public PatientDosingDetailsDto GetPatientDosingDetailsForVisit(ObjectContext context, Guid visitId)
            {
            // Only the context is checked. visitId goes straight to GetObject, and whatever comes
            // back, including null, goes to the internal helper, which returns null when it has no
            // person to read.
            Throw.IfNull(context, "context");

            
            var visit = context.GetObject<Visit>(visitId);

            var dosingDetails = GetPatientDosingDetailsForVisitInternal(visit);

            return dosingDetails;
            }


        /// <summary>
        /// Retrieves a standard set of patient dosing information relevant for the use of the dosing calculator
        /// </summary>
        /// <param name="context">The current object context</param>
        /// <param name="patientId">The patient for whom dosing information will be retrieved</param>
        /// <returns>An object populated with the dosing information</returns>
        public PatientDosingDetailsDto GetPatientDosingDetails(ObjectContext context, Guid patientId)
            {
            Throw.IfNull(context, "context");

            var patient = context.GetObject<Patient>(patientId);

            // A patient id that GetObject cannot resolve returns null before any observation
            // values are fetched.
            if (patient == null)
                {
                return null;
                }
            
            // Observation values come from the factory's named fetch with the patient id and the
            // insurance flag set to false. The whole result goes unfiltered to
            // GetDosingDetailsFromValues, which picks out height and weight.
            var ovFactory = new ObservationValueFactory(context);
            var patientValues = ovFactory.FetchEntityList(
                "LoadPatientRxInfo",
                "@patientUid", patientId,
                "@includePrimaryInsurance", false);

            // Age comes from the patient's person record, not from the fetched values, so it is
            // filled in even when no height or weight is found.
            var dosingDetails = GetDosingDetailsFromValues(patient.Person.AgeInDays, patientValues);

            return dosingDetails;
            }


        /// <summary>
        /// Provides a catch-all method that to retrieve the patient dosing information based on the context from which
        /// it is requested.  Primarily used to avoid having to retrieve a patient to retrieve their visit by both
        /// pharmacist dispensing and patient engagement processes.
        /// </summary>
        /// <param name="context">The current object context</param>
        /// <param name="patientId">If not null, the patient for whom dosing information should be retrieved</param>
        /// <param name="visitId">If not null, the visit for which patient dosing information should be retrieved</param>
        /// <returns>An object populated with the dosing information</returns>
        /// <remarks>
        /// If both a patient id and a visit id are provided, the visit information will take precedence unless the
        /// visit is a "Refill From History Only" visit; then the dosing information for the patient in general
        /// will be retrieved.  If no id is provided for the patient or visit,
        /// <c>null</c> will be returned.
        /// </remarks>
        public PatientDosingDetailsDto GetComprehensiveDosingDetails(ObjectContext context, Guid? patientId, Guid? visitId)
            {
            Throw.IfNull(context, "context");

            // The visit is tried first. A visit id that resolves to no visit falls through to the
            // patient path, using whatever patientId the caller passed.
            if (visitId != null)
                {
                var visit = context.GetObject<Visit>(visitId.Value);
                if (visit != null)
                    {
                    // Refill From History Only doesn't tell us the patient with out a query.  Just get the dosing information
                    // for that patient.
                    if (IsRefillFromHxOnly(visit))
                        {
                        // This replaces any patientId the caller passed. A refill-from-history
                        // visit therefore always reports dosing for its own patient, through
                        // GetPatientDosingDetails.
                        patientId = visit.PatientUid;
                        }
                    else
                        {
                        // Every other resolved visit returns here, so patientId is ignored even
                        // when it names a different patient.
                        return GetPatientDosingDetailsForVisitInternal(visit);
                        }
                    }
                }
            
            if (patientId != null)
                {
                var dosingDetails = GetPatientDosingDetails(context, patientId.Value);
                return dosingDetails;
                }

            // Reached when both ids are null, or when only a visit id was given and it resolved to
            // nothing.
            return null;
            }
        
        
        /// <summary>
        /// Shared by the visit-based entry points. It loads the observation values recorded for
        /// this visit and pairs them with the patient's current age in days.
        /// </summary>
        private static PatientDosingDetailsDto GetPatientDosingDetailsForVisitInternal(Visit visit)
            {
            // The null-conditional covers only a null visit. In that case person is null and the
            // method returns null without running a fetch.
            var person = visit?.Patient.Person;

            if (person == null)
                {
                return null;
                }

            // The factory is built on the visit's own context rather than on a passed-in one, so
            // the fetch runs in the context the visit was loaded from.
            var ovFactory = new ObservationValueFactory(visit.Context);
            var visitValues = ovFactory.FetchEntityList(
                "LoadPatientRxInfoForVisit",
                "@visitUid", visit.VisitUid);

            var dosingDetails = GetDosingDetailsFromValues(person.AgeInDays, visitValues);
            
            return dosingDetails;
            }


        /// <summary>
        /// True only when both the visit type and the clinical note type match the
        /// refill-from-history constants. A null visit counts as not matching, so callers may pass
        /// one.
        /// </summary>
        private static bool IsRefillFromHxOnly(Visit visit)
            {
            if (visit == null)
                {
                return false;
                }

            return 
                visit.VisitTypeUid == RxConstants.RefillFromHxOnlyVisitType
                && visit.ClinicalNoteTypeUid == RxConstants.RefillFromHxOnlyClinicalNoteType;
            }


        // Gets the height and weight from the provided observation values and populates the response object
        private static PatientDosingDetailsDto GetDosingDetailsFromValues(
            int patientAgeInDays, 
            IEnumerable<ObservationValue> heightAndWeightValues)
            {
            // All four outputs start null and stay null when the value list is null or holds no
            // matching item. Age is still filled in below either way.
            decimal? height = null;
            DateTime? heightDate = null;
            decimal? weight = null;
            DateTime? weightDate = null;

            // Materialising the list once lets the two FirstOrDefault searches walk the same list
            // instead of enumerating the source twice.
            var attributes = heightAndWeightValues?.ToList();

            if (attributes != null)
                {
                // The first matching item, in the order the fetch returned, is used. Nothing here
                // sorts by perform date, so when several heights exist, that order decides which
                // one wins.
                var heightValue = attributes.FirstOrDefault(x => x.ObservationItemUid == SystemGuid.Vital_MetricHeight);
                height = heightValue?.MetricValue1Null;
                // The date is null when the matched item has no observation order, even if a
                // height value exists.
                heightDate = heightValue?.ObservationOrder?.PerformDateTime;

                var weightValue = attributes.FirstOrDefault(x => x.ObservationItemUid == SystemGuid.Vital_MetricWeight);
                weight = weightValue?.MetricValue1Null;
                weightDate = weightValue?.ObservationOrder?.PerformDateTime;
                }

            // Build the response object
            var dosingDetails = new PatientDosingDetailsDto
                {
                AgeInDays = patientAgeInDays, 
                HeightInCm = height == null ? (double?)null : (double)height, 
                HeightPerformedDate = heightDate,
                WeightInKg = weight == null ? (double?)null : (double)weight,
                WeightPerformedDate = weightDate
                };

            return dosingDetails;
            }
        

        /// <summary>
        /// Adds the applicable dose range defs to represent the given dose range set.
        /// </summary>
        /// <param name="context">The current object context.</param>
        /// <param name="gcnSeqNo">The gcn seq num to look for.</param>
        /// <param name="errorMessage">
        /// An interpreted error message, or <c>null</c> if the query succeeded and the result
        /// set was interpretted.
        /// </param>
        /// <returns>
        /// A newly created list of ranges.
        /// </returns>
        public List<WeightBasedDoseRange> GetWeightBasedDoseRanges(ObjectContext context, int gcnSeqNo, out string errorMessage)
            {
            // Fetches every dose-range row for gcnSeqNo, with the other filters passed as null or
            // empty strings. Each row carries Module and Master fields, and the loop below reads
            // both.
            var doseRanges = NDD_GenericPediatricDoseRangeChecking.GetDoseRanges(context, null, gcnSeqNo, null, "", "");

            // These four flags are declared outside the band loop and never reset. Each one is set
            // when a row's value differs from the first value recorded in its band. Once any row
            // in any band sets a flag, every later band is skipped and the error message below is
            // produced.
            var isGroupIdSame = false;
            var isMedRouteSame = false;
            var isDiseaseIdSame = false;
            var isDoseTypeSame = false;

            var pediatricDoseRanges = new List<WeightBasedDoseRange>();

            // Rows are sorted by age band and minimum weight, then grouped by exact min and max
            // age pair. Bands whose maximum age is 364 days or less are dropped. The adjacency
            // merge further down compares each band only with the last one added, so it depends on
            // this ordering.
            foreach (var range in doseRanges
                .OrderBy(x => x.ModuleMinAgeInDays)
                .ThenBy(x => x.ModuleMaxAgeInDays)
                .ThenBy(x => x.MasterMinWeightInGramsNull)
                .GroupBy(x => new { x.ModuleMinAgeInDays, x.ModuleMaxAgeInDays })
                .Where(x => x.Key.ModuleMaxAgeInDays > 364))
                {
                // Holds every row of the band, in the sorted order above.
                var firstInGroup = range.ToList();

                // These hold the first values for the four consistency checks in this band. Each
                // starts null and is set by the first row that has a non-null value.
                decimal? groupId = null;
                decimal? medRouteId = null;
                string doseType = null;
                decimal? diseaseId = null;

                decimal? mergedMinWeightInGrams = null;
                decimal? mergedMaxWeightInGrams = null;

                // grp will hold the row chosen to describe this band, and groupVarDoseUid will
                // hold its per-kg-per-day unit id. Guid.Empty means no such unit was found.
                NDD_GenericPediatricDoseRangeChecking grp = null;
                var groupVarDoseUid = Guid.Empty;

                foreach (var drc in firstInGroup)
                    {
                    // A null recorded value and a null row value compare equal and are skipped. A
                    // null recorded value and a non-null row value record the row's value. A
                    // recorded value followed by any different value, including null, sets the
                    // flag. Example: HIC_SEQN values 5, 5, 7 in one band record 5 and then set
                    // isGroupIdSame on the third row.
                    if (groupId != drc.HIC_SEQNNull)
                        {
                        if (groupId != null)
                            {
                            isGroupIdSame = true;
                            }
                        else
                            {
                            groupId = drc.HIC_SEQN;
                            }
                        }

                    if (medRouteId != drc.MasterMedRouteIdNull)
                        {
                        if (medRouteId != null)
                            {
                            isMedRouteSame = true;
                            }
                        else
                            {
                            medRouteId = drc.MasterMedRouteIdNull;
                            }
                        }

                    if (diseaseId != drc.MasterDiseaseIdNull)
                        {
                        if (diseaseId != null)
                            {
                            isDiseaseIdSame = true;
                            }
                        else
                            {
                            diseaseId = drc.MasterDiseaseIdNull;
                            }
                        }

                    if (doseType != drc.MasterDoseType)
                        {
                        if (doseType != null)
                            {
                            isDoseTypeSame = true;
                            }
                        else
                            {
                            doseType = drc.MasterDoseType;
                            }
                        }

                    // Rows are considered only while no flag is set. A later row in the same band
                    // can still set a flag after grp was chosen, and the check after the loop then
                    // discards the band.
                    if (!(isGroupIdSame || isMedRouteSame || isDiseaseIdSame || isDoseTypeSame))
                        {
                        // A row qualifies only if its dose-form units, or failing that its dose
                        // units, parse as an amount per kg per day, such as mg/kg/day. The first
                        // qualifying row in the band is kept and later ones are ignored.
                        var varDoseUid = GetWeightBasedVariableDosingTypeUid(drc.ModuleLowDoseFormUnits);
                        if (varDoseUid == Guid.Empty)
                            {
                            varDoseUid = GetWeightBasedVariableDosingTypeUid(drc.ModuleLowDoseUnits);
                            }

                        if (varDoseUid != Guid.Empty)
                            {
                            if (grp == null)
                                {
                                grp = drc;
                                groupVarDoseUid = varDoseUid;
                                }
                            }
                        }
                    }

                // A band produces a range only if no flag has been set by this band or any earlier
                // one, and some row had per-kg-per-day units.
                if (!(isGroupIdSame || isMedRouteSame || isDiseaseIdSame || isDoseTypeSame) && grp != null)
                    {
                    // Weight limits are carried over only when all of these hold for the chosen
                    // row: weight is required, it has at least one master weight bound, its master
                    // minimum age equals the band's minimum, its master maximum age equals the
                    // band's maximum or is above 6569, and its master low-dose units also parse as
                    // per kg per day. Otherwise both weight bounds stay null.
                    if (grp.MasterIsWeightRequiredNull != null && grp.MasterIsWeightRequired)
                        {
                        if (grp.MasterMinWeightInGramsNull != null || grp.MasterMaxWeightInGramsNull != null)
                            {
                            if (grp.MasterMinAgeInDaysNull == grp.ModuleMinAgeInDays &&
                                (grp.MasterMaxAgeInDaysNull == grp.ModuleMaxAgeInDays || grp.MasterMaxAgeInDaysNull > 6569))
                                {
                                var mergedVariableDosingTypeUid = GetWeightBasedVariableDosingTypeUid(grp.MasterLowDoseUnits);
                                if (mergedVariableDosingTypeUid != Guid.Empty)
                                    {
                                    mergedMinWeightInGrams = grp.MasterMinWeightInGramsNull;
                                    mergedMaxWeightInGrams = grp.MasterMaxWeightInGramsNull;
                                    }
                                }
                            }
                        }

                    // Dose and daily NTE figures come from the chosen row's Module fields, while
                    // the single-dose NTE comes from its Master fields. The casts truncate decimal
                    // weight bounds to whole grams.
                    WeightBasedDoseRange dr = new WeightBasedDoseRange
                        {
                        MinAgeInDays = (int)grp.ModuleMinAgeInDays,
                        MaxAgeInDays = (int)grp.ModuleMaxAgeInDays,
                        LowDoseAmount = grp.ModuleLowDoseNull,
                        LowDoseAmountUnits = grp.ModuleLowDoseUnits,
                        HighDoseAmount = grp.ModuleHighDoseNull,
                        HighDoseAmountUnits = grp.ModuleHighDoseUnits,
                        LowDoseForm = grp.ModuleLowDoseFormNull,
                        LowDoseFormUnits = grp.ModuleLowDoseFormUnits,
                        HighDoseForm = grp.ModuleHighDoseFormNull,
                        HighDoseFormUnits = grp.ModuleHighDoseFormUnits,
                        NTEAmount = grp.ModuleNTEDailyDoseStrengthNull,
                        NTEAmountUnits = grp.ModuleNTEDailyDoseStrengthUnits,
                        NTEForm = grp.ModuleNTEDailyDoseFormNull,
                        NTEFormUnits = grp.ModuleNTEDailyDoseFormUnits,
                        NTESingleDoseAmount = grp.MasterNTEAmountPerSingleDoseNull,
                        NTESingleDoseAmountUnits = grp.MasterNTEAmountPerSingleDoseUnits,
                        MinWeightInGrams = mergedMinWeightInGrams == null ? (int?)null : (int)mergedMinWeightInGrams,
                        MaxWeightInGrams = mergedMaxWeightInGrams == null ? (int?)null : (int)mergedMaxWeightInGrams,
                        VariableDosingTypeUid = groupVarDoseUid
                        };

                    var currentRange = dr;
                    // Only the most recently added range is compared, so two equal bands separated
                    // by a different one stay separate.
                    var lastRange = pediatricDoseRanges.LastOrDefault();
                    // A band that starts the day after the previous band ends, with every dose,
                    // NTE, weight, unit and unit-id field equal, extends the previous band instead
                    // of adding a new one. Example: a stored 365–729 band followed by an identical
                    // 730–1094 band becomes one 365–1094 band.
                    if (lastRange != null && lastRange.MaxAgeInDays + 1 == currentRange.MinAgeInDays &&
                        lastRange.LowDoseAmount == currentRange.LowDoseAmount &&
                        lastRange.LowDoseAmountUnits == currentRange.LowDoseAmountUnits &&
                        lastRange.HighDoseAmount == currentRange.HighDoseAmount &&
                        lastRange.HighDoseAmountUnits == currentRange.HighDoseAmountUnits &&
                        lastRange.LowDoseForm == currentRange.LowDoseForm &&
                        lastRange.LowDoseFormUnits == currentRange.LowDoseFormUnits &&
                        lastRange.HighDoseForm == currentRange.HighDoseForm &&
                        lastRange.HighDoseFormUnits == currentRange.HighDoseFormUnits &&
                        lastRange.NTEAmount == currentRange.NTEAmount &&
                        lastRange.NTEAmountUnits == currentRange.NTEAmountUnits &&
                        lastRange.NTEForm == currentRange.NTEForm &&
                        lastRange.NTEFormUnits == currentRange.NTEFormUnits &&
                        lastRange.NTESingleDoseAmount == currentRange.NTESingleDoseAmount &&
                        lastRange.NTESingleDoseAmountUnits == currentRange.NTESingleDoseAmountUnits &&
                        lastRange.MinWeightInGrams == currentRange.MinWeightInGrams &&
                        lastRange.MaxWeightInGrams == currentRange.MaxWeightInGrams &&
                        lastRange.VariableDosingTypeUid == currentRange.VariableDosingTypeUid)
                        {
                        lastRange.MaxAgeInDays = currentRange.MaxAgeInDays;
                        continue;
                        }

                    pediatricDoseRanges.Add(currentRange);
                    }
                }

            // The message is built from the flags after all bands are processed. Ranges gathered
            // before the first flag was set are still returned alongside it.
            if (isGroupIdSame || isMedRouteSame || isDiseaseIdSame || isDoseTypeSame)
                {
                // Reasons are joined with ", " in a fixed order. Example: with only the route and
                // dose type flags set, the message reads "Unable to compile dosing information:
                // multiple availables routes of administration, multiple available dosing types".
                StringBuilder errMsg = new StringBuilder("Unable to compile dosing information: ");
                bool addedItem = false;

                if (isGroupIdSame)
                    {
                    errMsg.Append("drug has multiple ingredients");
                    addedItem = true;
                    }

                if (isMedRouteSame)
                    {
                    if (addedItem)
                        {
                        errMsg.Append(", ");
                        }
                    errMsg.Append("multiple availables routes of administration");
                    addedItem = true;
                    }

                if (isDiseaseIdSame)
                    {
                    if (addedItem)
                        {
                        errMsg.Append(", ");
                        }
                    errMsg.Append("multiple associated diseases");
                    addedItem = true;
                    }

                if (isDoseTypeSame)
                    {
                    if (addedItem)
                        {
                        errMsg.Append(", ");
                        }
                    errMsg.Append("multiple available dosing types");
                    addedItem = true;
                    }

                errorMessage = errMsg.ToString();
                }
            else
                {
                // null tells the caller the rows were interpreted, even when the list is empty
                // because no band qualified.
                errorMessage = null;
                }

            return pediatricDoseRanges;
            }

        /// <summary>
        /// <para>
        /// Return a string of the Max or Min Dosing already formatted by the Dose Checking Service
        /// </para>
        /// </summary>
        public string CreateMaxMinInformation(
            WeightBasedDoseRange wbdr)
            {
            // Builds up to six parts: the amount range, the form range, the daily NTE amount and
            // form, the single-dose NTE and the weight limits. wbdr must not be null. AddDoseRange
            // writes no line break, so one is added after each range. The length test covers
            // everything written so far, so an empty form range after a non-empty amount range
            // still adds a second break.
            StringBuilder sb = new StringBuilder();

            AddDoseRange(sb, wbdr.LowDoseAmount, wbdr.LowDoseAmountUnits, wbdr.HighDoseAmount, wbdr.HighDoseAmountUnits);
            if (sb.Length > 0)
                sb.AppendLine();
            AddDoseRange(sb, wbdr.LowDoseForm, wbdr.LowDoseFormUnits, wbdr.HighDoseForm, wbdr.HighDoseFormUnits);
            if (sb.Length > 0)
                sb.AppendLine();
            // The NTE helpers and AddWeightInfo each end the line they write with their own line
            // break.
            AddNTEInfo(sb, wbdr.NTEAmount, wbdr.NTEAmountUnits);
            AddNTEInfo(sb, wbdr.NTEForm, wbdr.NTEFormUnits);
            AddSingleDoseNTEInfo(sb, wbdr.NTESingleDoseAmount, wbdr.NTESingleDoseAmountUnits);
            AddWeightInfo(sb, wbdr.MinWeightInGrams, wbdr.MaxWeightInGrams);

            // Removes one trailing CR LF pair, the break left by the last line written.
            string doseRangeInformation = sb.ToString();
            if (doseRangeInformation.EndsWith("\r\n"))
                {
                doseRangeInformation = doseRangeInformation.Substring(0, doseRangeInformation.Length - 2);
                }

            return doseRangeInformation;
            }

        /// <summary>
        /// Maps a units string of the form amount/kg/day to a dosing calculator unit id, and
        /// returns Guid.Empty for anything else. Empty segments are dropped before counting, so
        /// "mg//kg/day" still splits into three parts. Examples: "MG/kg/Day" gives the mg id,
        /// "mcg/kg/day" gives the mcg id, and both "mg/kg" (two parts) and "mg/m2/day" give
        /// Guid.Empty. Only g, mcg, mg and ml are recognised; any other first segment falls through
        /// the switch.
        /// </summary>
        private static Guid GetWeightBasedVariableDosingTypeUid(string units)
            {
            Guid rv = Guid.Empty;
            if (units == null)
                {
                return rv;
                }

            var unitsSplits = units.Split(new[] {'/'}, StringSplitOptions.RemoveEmptyEntries);
            if (unitsSplits.Length != 3)
                {
                return rv;
                }

            if (!string.Equals(unitsSplits[1], "kg", StringComparison.InvariantCultureIgnoreCase))
                {
                return rv;
                }

            if (!string.Equals(unitsSplits[2], "day", StringComparison.InvariantCultureIgnoreCase))
                {
                return rv;
                }

            switch (unitsSplits[0].ToLowerInvariant())
                {
                case "g":
                    rv = SystemGuid.DosingCalculatorUnit_GPerKgPerDay;
                    break;
                case "mcg":
                    rv = SystemGuid.DosingCalculatorUnit_McgPerKgPerDay;
                    break;
                case "mg":
                    rv = SystemGuid.DosingCalculatorUnit_MgPerKgPerDay;
                    break;
                case "ml":
                    rv = SystemGuid.DosingCalculatorUnit_MlPerKgPerDay;
                    break;
                }

            return rv;
            }

        /// <summary>
        /// Text fragments shared by the formatting helpers. singleDose and perDay end with a space
        /// so a number can follow directly. MetricWeightMask prints weights with three decimals, so
        /// 12.5 becomes "12.500".
        /// </summary>
        private const string AdjustedForWeight = " (adjusted for patient's weight)";
        private const string AdjustedForBodySurfaceArea = " (adjusted for body surface area)";
        private const string singleDose = "single dose ";
        private const string perDay = "per day ";
        private const string MetricWeightMask = "####0.000";
        
        
        /// <summary>
        /// True only when the ingredient volume unit is "ml" in any letter case and a volume
        /// greater than zero is present. DailyDosing and the millilitre paths rely on this before
        /// dividing by the volume.
        /// </summary>
        private static bool IsMilliliterUnitVolume(NDD_DoseRangeChecking drc)
            {
            if (!string.IsNullOrEmpty(drc.Ingredient_Volume_UOM_Abbr))
                {
                if (drc.Ingredient_VolumeNull != null &&
                    drc.Ingredient_Volume_UOM_Abbr.ToLower() == "ml" &&
                    drc.Ingredient_Volume > 0)
                    {
                    return true;
                    }
                }

            return false;
            }

        /// <summary>
        /// Returns strength times the daily amount, using 0 for a missing strength. For
        /// millilitre-based ingredients the daily amount is divided by the ingredient volume
        /// first. For example, with strength 250, volume 5, amount 10 and frequency 1, the result is 500.
        /// IsMilliliterUnitVolume ensures the divisor is above zero.
        /// </summary>
        private static decimal DailyDosing(NDD_DoseRangeChecking drc, decimal amount, decimal frequencyPerDay)
            {
            decimal ret = new decimal();
            decimal doseTotal = amount * frequencyPerDay;
            decimal strength = new decimal();
            if (drc.Ingredient_StrengthNull != null)
                {
                strength = drc.Ingredient_Strength;
                }
            if (IsMilliliterUnitVolume(drc))
                {
                ret = strength * (doseTotal / drc.Ingredient_Volume);
                }
            else
                {
                ret = strength * doseTotal;
                }
            return ret;
            }

        /// <summary>
        /// Writes "low units - high units" only when both bounds are present and positive;
        /// otherwise it writes nothing. No line break is added, so callers place their own
        /// separators. The format keeps two to six decimals: 2.5 prints as "2.50" and 0.125 as
        /// "0.125". Units are written only when non-empty, so no stray space appears.
        /// </summary>
        private static void AddDoseRange(StringBuilder sb, decimal? low, string lowUnits, decimal? high, string highUnits)
            {
            if ((low != null) && (low.Value > 0) && (high != null) && (high.Value > 0))
                {
                sb.Append(low.Value.ToString("###0.00####"));
                if (!string.IsNullOrEmpty(lowUnits))
                    {
                    sb.Append(" ");
                    sb.Append(lowUnits);
                    }
                sb.Append(" - ");
                sb.Append(high.Value.ToString("###0.00####"));
                if (!string.IsNullOrEmpty(highUnits))
                    {
                    sb.Append(" ");
                    sb.Append(highUnits);
                    }
                }
            }

        /// <summary>
        /// Writes "NTE: " followed by the limit with two decimals, then ends the line. A null, zero
        /// or negative limit writes nothing. Example: 40 with "mg/day" gives "NTE: 40.00 mg/day".
        /// </summary>
        private static void AddNTEInfo(StringBuilder sb, decimal? nte, string nteUnits)
            {
            if ((nte != null) && (nte.Value > 0))
                {
                sb.Append("NTE: ");
                sb.Append(nte.Value.ToString("###0.00"));
                if (!string.IsNullOrEmpty(nteUnits))
                    {
                    sb.Append(" ");
                    sb.Append(nteUnits);
                    }
                sb.AppendLine();
                }
            }

        /// <summary>
        /// Follows the same rules as AddNTEInfo, with the single-dose label.
        /// </summary>
        private static void AddSingleDoseNTEInfo(StringBuilder sb, decimal? nte, string nteUnits)
            {
            if ((nte != null) && (nte.Value > 0))
                {
                sb.Append("Single Dose NTE: ");
                sb.Append(nte.Value.ToString("###0.00"));
                if (!string.IsNullOrEmpty(nteUnits))
                    {
                    sb.Append(" ");
                    sb.Append(nteUnits);
                    }
                sb.AppendLine();
                }
            }

        /// <summary>
        /// Grams are shown as kilograms with two decimals, and which bounds are positive decides
        /// the label. Examples: 3000 and null give "Min Weight: 3.00 kg"; 3000 and 15000 give
        /// "Weight: 3.00 kg - 15.00 kg"; null or 0 with 15000 gives "Max Weight: 15.00 kg"; neither
        /// positive writes nothing.
        /// </summary>
        private static void AddWeightInfo(StringBuilder sb, int? minGrams, int? maxGrams)
            {
            if (minGrams != null &&
                minGrams.Value > 0)
                {
                if (maxGrams == null ||
                    maxGrams.Value < 1)
                    {
                    sb.Append("Min Weight: ");
                    var minKg = (decimal)minGrams.Value / 1000;
                    sb.Append(minKg.ToString("###0.00"));
                    sb.Append(" kg");
                    sb.AppendLine();
                    }
                else
                    {
                    sb.Append("Weight: ");
                    var minKg = (decimal)minGrams.Value / 1000;
                    sb.Append(minKg.ToString("###0.00"));
                    sb.Append(" kg");
                    sb.Append(" - ");
                    var maxKg = (decimal)maxGrams.Value / 1000;
                    sb.Append(maxKg.ToString("###0.00"));
                    sb.Append(" kg");
                    sb.AppendLine();
                    }
                }
            else
                if (maxGrams != null &&
                    maxGrams.Value > 0)
                {
                    sb.Append("Max Weight: ");
                    var maxKg = (decimal)maxGrams.Value / 1000;
                    sb.Append(maxKg.ToString("###0.00"));
                    sb.Append(" kg");
                    sb.AppendLine();
                    }
            }

        /// <summary>
        /// Passes the row's Range dose-form fields to AddDoseRange, unscaled.
        /// </summary>
        private static void DoseFormRange(NDD_DoseRangeChecking drc, StringBuilder sb)
            {
            AddDoseRange(sb,
                drc.RangeLowDoseFormNull, drc.RangeLowDoseFormUnits,
                drc.RangeHighDoseFormNull, drc.RangeHighDoseFormUnits);
            }

        /// <summary>
        /// Passes the row's Range dose fields to AddDoseRange, unscaled.
        /// </summary>
        private static void DoseRange(NDD_DoseRangeChecking drc, StringBuilder sb)
            {
            AddDoseRange(sb,
                drc.RangeLowDoseNull, drc.RangeLowDoseUnits,
                drc.RangeHighDoseNull, drc.RangeHighDoseUnits);
            }

        /// <summary>
        /// Renders the row's unscaled amount and dose-form ranges joined by "; ". When the
        /// ingredient is measured in millilitres with a positive volume, the form range comes
        /// first; in every other case the amount range leads. The separator is written whenever the
        /// first range wrote something, so if only the first range exists, the result ends with ";
        /// ".
        /// </summary>
        private static string FDBDosingInformation(NDD_DoseRangeChecking drc)
            {
            StringBuilder sb = new StringBuilder();

            if (!string.IsNullOrEmpty(drc.Ingredient_Volume_UOM_Abbr))
                {
                if (drc.Ingredient_VolumeNull != null && 
                    drc.Ingredient_Volume_UOM_Abbr.ToLower() == "ml" &&
                    drc.Ingredient_Volume > 0)
                    {
                    DoseFormRange(drc, sb);
                    if (sb.Length > 0)
                        {
                        sb.Append("; ");
                        }
                    DoseRange(drc, sb);
                    }
                else
                    {
                    DoseRange(drc, sb);
                    if (sb.Length > 0)
                        {
                        sb.Append("; ");
                        }
                    DoseFormRange(drc, sb);
                    }
                }
            else
                {
                DoseRange(drc, sb);
                if (sb.Length > 0)
                    {
                    sb.Append("; ");
                    }
                DoseFormRange(drc, sb);
                }
            return sb.ToString();
            }

        /// <summary>
        /// Reads the unscaled range and scales it to the patient. Both ends must be present;
        /// otherwise both stay 0, and every scaling below leaves them 0. Weight scaling uses at
        /// least 1 kg, so a 0.8 kg patient is treated as 1 kg. Surface area scaling multiplies by
        /// the area and divides by 1.73, and both scalings apply in turn when both are required.
        /// Example: 10–20 at 12 kg gives 120–240, and an area of 0.865 then halves that to 60–120.
        /// </summary>
        private static void SetHighLowDose(NDD_DoseRangeChecking drc,
                                    out decimal doseLow,
                                    out decimal doseHigh)
            {
            doseLow = 0;
            doseHigh = 0;

            if (drc.RangeLowDoseNull != null)
                {
                if (drc.RangeHighDoseNull != null)
                    {
                    doseLow = drc.RangeLowDose;
                    doseHigh = drc.RangeHighDose;
                    }
                }

            if (drc.WeightRequired)
                {
                if (drc.WeightKgNull != null)
                    {
                    doseLow = doseLow * Math.Max(1, drc.WeightKg);
                    doseHigh = doseHigh * Math.Max(1, drc.WeightKg);
                    }
                }

            if (drc.BodySurfaceAreaRequired)
                {
                if (drc.BodySurfaceAreaNull != null)
                    {
                    decimal totalBSA = drc.BodySurfaceArea;
                    doseLow = doseLow * totalBSA / 1.73M;
                    doseHigh = doseHigh * totalBSA / 1.73M;
                    }
                }
            }

        /// <summary>
        /// Applies the same rules as SetHighLowDose to the dose-form range fields.
        /// </summary>
        private static void SetHighLowFormDose(NDD_DoseRangeChecking drc,
                                        out decimal doseFormLow,
                                        out decimal doseFormHigh)
            {
            doseFormLow = 0;
            doseFormHigh = 0;

            if (drc.RangeLowDoseFormNull != null)
                {
                if (drc.RangeHighDoseFormNull != null)
                    {
                    doseFormLow = drc.RangeLowDoseForm;
                    doseFormHigh = drc.RangeHighDoseForm;
                    }
                }

            if (drc.WeightRequired)
                {
                if (drc.WeightKgNull != null)
                    {
                    doseFormLow = doseFormLow * Math.Max(1, drc.WeightKg);
                    doseFormHigh = doseFormHigh * Math.Max(1, drc.WeightKg);
                    }
                }

            if (drc.BodySurfaceAreaRequired)
                {
                if (drc.BodySurfaceAreaNull != null)
                    {
                    decimal totalBSA = drc.BodySurfaceArea;
                    doseFormLow = doseFormLow * totalBSA / 1.73M;
                    doseFormHigh = doseFormHigh * totalBSA / 1.73M;
                    }
                }

            }

        /// <summary>
        /// Cuts a unit at its first slash, so "mg/kg/day" becomes "mg". A string without a slash,
        /// or one starting with a slash, is returned unchanged. The shown callers pass only
        /// non-empty strings; a null would throw on IndexOf.
        /// </summary>
        private static string DoseUnitOnly(string doseUnit)
            {
            int slashIndex = doseUnit.IndexOf("/");
            if (slashIndex > 0)
                {
                doseUnit = doseUnit.Substring(0, slashIndex);
                }
            return doseUnit;
            }

        /// <summary>
        /// Returns nothing unless the ingredient is millilitre-based. dose is a daily volume, split
        /// by frequency and rounded to one decimal. Example: 15 ml a day at 3 a day gives
        /// "Milliliter(s) single dose 5". With frequency 0, a warning line is written, the divisor
        /// becomes 1, and the daily figure is shown under "per day". A result that rounds to 0
        /// writes no amount.
        /// </summary>
        private static string DosingUnitMilliliter(NDD_DoseRangeChecking drc, decimal frequencyPerDay, decimal dose)
            {
            StringBuilder sb = new StringBuilder();

            if (IsMilliliterUnitVolume(drc))
                {
                decimal freqAdjust = frequencyPerDay;
                if (frequencyPerDay == 0.0M)
                    {
                    sb.AppendLine("Cannot calculate a single dose without a frequency.");
                    freqAdjust = 1;
                    }
                // This local hides the constant of the same name, which is why the label below is
                // reached through the class name.
                decimal singleDose = Math.Round(dose / freqAdjust, 1);
                if (singleDose != 0.0M)
                    {
                    sb.AppendLine();
                    sb.Append("Milliliter(s) ");
                    if (frequencyPerDay > 0.0M)
                        {
                        sb.Append(RxDosingService.singleDose);
                        // "####.#" drops a zero whole part, so 0.5 is written as ".5".
                        sb.Append(singleDose.ToString("####.#"));
                        }
                    else
                        {
                        sb.Append(perDay);
                        sb.Append((singleDose * freqAdjust).ToString("####.#"));
                        }
                    }
                }
            return sb.ToString();
            }

        /// <summary>
        /// Turns a unit count into whole units plus an optional half. A fractional part above 0.499
        /// and below 0.999 adds " 1/2"; anything else is dropped. Examples: 2.6 gives "2 1/2", 2.3
        /// and 2.9995 give "2", 0.6 gives " 1/2" because "###" prints a zero whole part as nothing,
        /// and 0.2 gives an empty string.
        /// </summary>
        private static string FormatEach(decimal dose)
            {
            string tabs = string.Empty;
            decimal dif = dose - Math.Truncate(dose);
            if (dif > 0.499M && dif < 0.999M)
                {
                tabs = " 1/2";
                }
            tabs = Math.Truncate(dose).ToString("###") + tabs;

            return tabs;
            }

        /// <summary>
        /// mg is a single dose in milligrams. The first line shows it rounded down to a whole
        /// number, and is skipped when that is 0. The second line divides the dose, rounded to
        /// three decimals, by the ingredient strength and turns the result into a unit count
        /// through FormatEach. Example: 375 mg with strength 250 gives "Milligram(s) single dose
        /// 375" and "Each single dose 1 1/2".
        /// </summary>
        private static string DosingUnitMilligram(decimal mg, decimal strength)
            {
            StringBuilder sb = new StringBuilder();

            decimal singleDoseMG = Math.Floor(mg);
            if (singleDoseMG != 0.0M)
                {
                sb.Append("Milligram(s) ");
                sb.Append(singleDose);
                sb.Append(singleDoseMG.ToString("####"));
                }

            singleDoseMG = Math.Round(mg, 3);
            // CalculateMGDosing passes 0 when the ingredient strength is missing; the per-unit
            // count is then left out.
            var tabs = strength != 0 ? FormatEach(singleDoseMG / strength) : string.Empty;
            // An empty count, such as FormatEach returns for a count under one half, writes no
            // "Each" line.
            if (!string.IsNullOrEmpty(tabs))
                {
                sb.AppendLine();
                sb.Append("Each ");
                sb.Append(singleDose);
                sb.Append(tabs);
                }

            return sb.ToString();
            }

        /// <summary>
        /// mg is a daily amount, per kg when weight is required. The ml-per-mg ratio is ingredient
        /// volume over strength, and the daily volume is that ratio times mg, times the weight when
        /// one is recorded. Example: 5 ml per 250 mg gives 0.02 ml per mg, and 10 mg/kg at 15 kg
        /// then gives 3 ml a day, which DosingUnitMilliliter splits by frequency. Nothing after the
        /// weight line is written unless mg, volume and strength are all positive.
        /// </summary>
        private static string CalculateMLFromMGDosing(NDD_DoseRangeChecking drc, decimal frequencyPerDay, decimal mg)
            {
            StringBuilder sb = new StringBuilder();

            // When weight is required and recorded, the weight-adjusted milligram total is written
            // first, followed by a blank line.
            if (drc.WeightRequired)
                {
                if (drc.WeightKgNull != null)
                    {
                    sb.Append((mg * drc.WeightKg).ToString("####0.0"));
                    sb.Append(" mg ");
                    sb.AppendLine(AdjustedForWeight);
                    sb.AppendLine();
                    }
                }

            if (mg > 0)
                {
                if (drc.Ingredient_VolumeNull != null)
                    {
                    if (drc.Ingredient_Volume > 0)
                        {
                        if ((drc.Ingredient_StrengthNull != null) && (drc.Ingredient_Strength > 0))
                            {
                            decimal mlsPerMg = drc.Ingredient_Volume / drc.Ingredient_Strength;
                            decimal dailyMLs = new decimal();
                            if (drc.WeightRequired)
                                {
                                if (drc.WeightKgNull != null)
                                    {
                                    dailyMLs = mlsPerMg * mg * drc.WeightKg;
                                    }
                                else
                                    {
                                    dailyMLs = mlsPerMg * mg;
                                    }
                                }
                            else
                                {
                                dailyMLs = mlsPerMg * mg;
                                }

                            sb.Append(DosingUnitMilliliter(drc, frequencyPerDay, dailyMLs));

                            // The explanation line echoes the calculation. For the example above
                            // it reads "Daily total ml: 3.0 = ((0.02 (ml per mg) * 10.0) *
                            // 15.000(kg))".
                            sb.AppendLine();
                            sb.Append("Daily total ml: ");
                            sb.Append(dailyMLs.ToString("####0.0"));
                            if (drc.WeightRequired)
                                {
                                sb.Append(" = ((");
                                }
                            else
                                {
                                sb.Append(" = (");
                                }
                            sb.Append(mlsPerMg.ToString("####0.0###"));
                            sb.Append(" (ml per mg) * ");
                            sb.Append(mg.ToString("####0.0"));
                            if (drc.WeightRequired)
                                {
                                sb.Append(") * ");
                                sb.Append(drc.WeightKg.ToString(MetricWeightMask));
                                sb.Append("(kg))");
                                }
                            else
                                {
                                sb.Append(")");
                                }
                            }
                        }
                    }
                }

            return sb.ToString();
            }

        /// <summary>
        /// Scales mg to a single milligram dose for the patient. It multiplies by weight when
        /// weight is required; otherwise, when surface area is required and recorded, it multiplies
        /// by the area and divides by 1.73; otherwise it leaves mg unchanged. Example: 500 mg with
        /// an area of 0.865 m2 gives 250 mg. The scaled dose goes to DosingUnitMilligram with the
        /// ingredient strength, or 0 when none is stored, and a formula line for the scaling is
        /// appended.
        /// </summary>
        private static string CalculateMGDosing(NDD_DoseRangeChecking drc, decimal mg)
            {
            StringBuilder sb = new StringBuilder();

            decimal bsa = new decimal();
            decimal singleMGDose = mg;
            decimal strength = new decimal();
            if (drc.Ingredient_StrengthNull != null)
                {
                strength = drc.Ingredient_Strength;
                }

            string uom = drc.Ingredient_Strength_UOM_Abbr;

            if (drc.WeightRequired)
                {
                singleMGDose = mg * drc.WeightKg;
                sb.Append(singleMGDose.ToString("####0.0"));
                sb.Append(" mg ");
                sb.AppendLine(AdjustedForWeight);
                sb.AppendLine();
                }
            else
                {
                if (drc.BodySurfaceAreaRequired)
                    {
                    if (drc.BodySurfaceAreaNull != null)
                        {
                        bsa = drc.BodySurfaceArea;
                        singleMGDose = (bsa * mg / 1.73M);
                        sb.Append(singleMGDose.ToString("####0.0"));
                        sb.Append(" mg ");
                        sb.AppendLine(AdjustedForBodySurfaceArea);
                        sb.AppendLine();
                        }
                    }
                }

            sb.Append(DosingUnitMilligram(singleMGDose, strength));

            // The formula line mirrors whichever scaling was applied above. For 10 mg/kg at 15 kg
            // it reads "Single dose mg: 150.0 = (10.0(mg) * 15.000(kg))".
            if (drc.WeightRequired)
                {
                sb.AppendLine();
                sb.AppendLine();
                sb.Append("Single dose mg: ");
                sb.Append(singleMGDose.ToString("####0.0"));
                sb.Append(" = (");
                sb.Append(mg.ToString("####0.0"));
                sb.Append("(mg) * ");
                sb.Append(drc.WeightKg.ToString(MetricWeightMask));
                sb.Append("(kg))");
                }
            else
                {
                if (drc.BodySurfaceAreaRequired)
                    {
                    sb.AppendLine();
                    sb.AppendLine();
                    sb.Append("Single pediatric dose mg: ");
                    sb.Append(singleMGDose.ToString("####0.0"));
                    sb.Append(" = ((");
                    sb.Append(bsa.ToString("####0.0###"));
                    sb.Append(" (bsa m2) * ");
                    sb.Append(mg.ToString("####0.0"));
                    sb.Append(" (adult dose mg)");
                    sb.AppendLine(") / 1.73)");

                    sb.AppendLine();
                    sb.Append("Body Surface Area is calculated using the \"DuBois and DuBois 2\" formula.");
                    }
                }

            return sb.ToString();
            }

        /// <summary>
        /// <para>
        /// Give a common warning message for the overlimits
        /// </para>
        /// </summary>
        public string GetMaxMinWarningMsg(decimal amount, decimal frequencyPerDay, decimal durationOfTherapyInDays, NDD_DoseRangeChecking drc)
            {
            // Checks run in a fixed order, and the first one that fails returns its message. An
            // empty string means either no check failed or drc was null.
            string results = string.Empty;
            if (drc == null)
                {
                return results;
                }

            // A row error is returned as it is, except the one about missing patient dosing
            // information. That one is passed over so the range checks can still run on the row.
            if (!string.IsNullOrEmpty(drc.ErrorMsg) &&
                !drc.ErrorMsg.Contains("there is no dosing information supplied for this patient"))
                {
                return drc.ErrorMsg;
                }

            // Every amount check below compares against this strength-weighted daily total.
            // Example: amount 2, frequency 3 and strength 100 on a non-millilitre ingredient give
            // 600.
            decimal doseTotal = DailyDosing(drc, amount, frequencyPerDay);

            if (drc.AdjustedLowDoseNull != null)
                {
                if (drc.AdjustedLowDose > 0)
                    {
                    if (doseTotal < drc.AdjustedLowDose)
                        {
                        return "The dosing is less than the recommended daily dosing; " +
                            FDBDosingInformation(drc);
                        }
                    }
                }

            // A total above the adjusted high dose returns the greater-than message here when it
            // is also below the maximum single dose. Otherwise the next check returns the same
            // text.
            if (drc.AdjustedHighDoseNull != null)
                {
                if (drc.AdjustedMaximumSingleDoseNull != null)
                    {
                    if ((drc.AdjustedHighDose > 0) && (drc.AdjustedMaximumSingleDose > 0))
                        {
                        if (doseTotal > drc.AdjustedHighDose && doseTotal < drc.AdjustedMaximumSingleDose)
                            {
                            return "The dosing is greater than the recommended daily dosing; " +
                                FDBDosingInformation(drc);
                            }
                        }
                    }
                }

            if (drc.AdjustedHighDoseNull != null)
                {
                if (drc.AdjustedHighDose > 0)
                    {
                    if (doseTotal > drc.AdjustedHighDose)
                        {
                        return "The dosing is greater than the recommended daily dosing; " +
                            FDBDosingInformation(drc);
                        }
                    }
                }

            // A daily total above the adjusted maximum per day, or above the adjusted single-dose
            // NTE, gives the maximum single dose message. Each limit counts only when it is
            // present and positive.
            if ((drc.AdjustedMaximumDosePerDayNull != null && drc.AdjustedMaximumDosePerDay > 0 && doseTotal > drc.AdjustedMaximumDosePerDay) ||
                (drc.AdjustedNTEAmountPerSingleDoseNull != null && drc.AdjustedNTEAmountPerSingleDose > 0 && doseTotal > drc.AdjustedNTEAmountPerSingleDose))
                {
                return "The dosing is greater than the recommended maximum single dose; " +
                    FDBDosingInformation(drc);
                }

            // Frequency checks use frequencyPerDay as given, and a limit that is null, zero or
            // negative is not checked. Example: a low frequency of 2 with 1 a day prescribed
            // returns the minimum frequency message.
            if (drc.LowFrequencyNull != null)
                {
                if (drc.LowFrequency > 0)
                    {
                    if (drc.LowFrequency > frequencyPerDay)
                        {
                        return "Prescribed frequency of administration per day is less than the recommended minimum frequency of administration range for the drug.  Please evaluate frequency.";
                        }
                    }
                }

            if (drc.HighFrequencyNull != null)
                {
                if (drc.HighFrequency > 0)
                    {
                    if (frequencyPerDay > drc.HighFrequency)
                        {
                        return "Prescribed frequency of administration per day is greater than the recommended maximum frequency of administration for the drug.  Please evaluate frequency.";
                        }
                    }
                }

            // Duration checks compare durationOfTherapyInDays the same way, and run only when no
            // dose or frequency check has failed first.
            if (drc.LowDurationNull != null)
                {
                if (drc.LowDuration > 0)
                    {
                    if (durationOfTherapyInDays < drc.LowDuration)
                        {
                        return "Prescribed duration is less than the recommended low duration for the drug.";
                        }
                    }
                }

            if (drc.HighDurationNull != null)
                {
                if (drc.HighDuration > 0)
                    {
                    if (durationOfTherapyInDays > drc.HighDuration)
                        {
                        return "Prescribed duration is greater than the highest recommended duration for the drug.";
                        }
                    }
                }

            // Reached when every present, positive limit is satisfied.
            return string.Empty;
            }

        /// <summary>
        /// <para>
        /// Return a string of the Max or Min Dosing already formatted by the Dose Checking Service
        /// </para>
        /// </summary>
        public string CreateMaxMinInformation(NDD_DoseRangeChecking drc, bool includeErrorMsg)
            {
            // drc must not be null, because it is read below without a null check.
            decimal doseLow = new Decimal();
            decimal doseHigh = new Decimal();
            decimal doseFormLow = new Decimal();
            decimal doseFormHigh = new Decimal();
            StringBuilder sb = new StringBuilder();

            // With includeErrorMsg, a non-empty row error is written first, followed by two blank
            // lines.
            if (includeErrorMsg &&
                !string.IsNullOrEmpty(drc.ErrorMsg) &&
                (drc.ErrorMsg.Length > 0))
                {
                sb.AppendLine(drc.ErrorMsg);
                sb.AppendLine();
                sb.AppendLine();
                }

            string doseUnit = string.Empty;

            // Both ranges are scaled to the patient here, so the "dose" lines show patient-level
            // amounts while the FDBDosingInformation text written before them shows the row's
            // unscaled ranges.
            SetHighLowDose(drc, out doseLow, out doseHigh);
            SetHighLowFormDose(drc, out doseFormLow, out doseFormHigh);

            // The unscaled range text and the scaled "dose" line appear only when the scaled
            // amount range is positive at both ends. Example: 10–20 mg/kg/day at 12 kg prints
            // "dose 120 mg to 240 mg (adjusted for patient's weight)". "###.##" drops trailing
            // zeros, so 2.5 prints as "2.5" and 0.5 as ".5".
            if ((doseLow > 0) && (doseHigh > 0))
                {
                sb.Append(FDBDosingInformation(drc));
                sb.AppendLine();
                sb.AppendLine();

                // Only the part of the unit before its first slash is shown next to the scaled
                // amount.
                if (!string.IsNullOrEmpty(drc.RangeLowDoseUnits))
                    {
                    doseUnit = drc.RangeLowDoseUnits;
                    doseUnit = DoseUnitOnly(doseUnit);
                    }
                else
                    {
                    doseUnit = string.Empty;
                    }

                sb.Append("dose ");
                sb.Append(doseLow.ToString("###.##"));
                sb.Append(" ");
                sb.Append(doseUnit);

                if (!string.IsNullOrEmpty(drc.RangeHighDoseUnits))
                    {
                    doseUnit = drc.RangeHighDoseUnits;
                    doseUnit = DoseUnitOnly(doseUnit);
                    }
                else
                    {
                    doseUnit = string.Empty;
                    }

                sb.Append(" to ");
                sb.Append(doseHigh.ToString("###.##"));
                sb.Append(" ");
                sb.Append(doseUnit);

                if (drc.WeightRequired)
                    {
                    sb.Append(AdjustedForWeight);
                    }
                if (drc.BodySurfaceAreaRequired)
                    {
                    sb.Append(AdjustedForBodySurfaceArea);
                    }
                }

            // The form line is always preceded by a line break. Without a dose line, the text
            // therefore starts with that break or follows the error block directly.
            if ((doseFormLow > 0) && (doseFormHigh > 0))
                {
                if (!string.IsNullOrEmpty(drc.RangeLowDoseFormUnits))
                    {
                    doseUnit = drc.RangeLowDoseFormUnits;
                    doseUnit = DoseUnitOnly(doseUnit);
                    }
                else
                    {
                    doseUnit = string.Empty;
                    }

                sb.AppendLine();
                sb.Append("dose form ");
                sb.Append(doseFormLow.ToString("###.##"));
                sb.Append(" ");
                sb.Append(doseUnit);

                if (!string.IsNullOrEmpty(drc.RangeHighDoseFormUnits))
                    {
                    doseUnit = drc.RangeHighDoseFormUnits;
                    doseUnit = DoseUnitOnly(doseUnit);
                    }
                else
                    {
                    doseUnit = string.Empty;
                    }

                sb.Append(" to ");
                sb.Append(doseFormHigh.ToString("###.##"));
                sb.Append(" ");
                sb.Append(doseUnit);

                if (drc.WeightRequired)
                    {
                    sb.Append(AdjustedForWeight);
                    }
                if (drc.BodySurfaceAreaRequired)
                    {
                    sb.Append(AdjustedForBodySurfaceArea);
                    }
                }

            return sb.ToString();
            }

        /// <summary>
        /// <para>
        /// Calculates and updates the FDB dosing info to include conversion of weight and bodysurfacearea
        /// </para>
        /// </summary>
        public string CalculateDosingInformation(NDD_DoseRangeChecking drc, decimal frequencyPerDay, decimal mg)
            {
            // A non-positive mg returns an empty string. Millilitre-based ingredients get the
            // daily volume breakdown from CalculateMLFromMGDosing; all others get the milligram
            // and unit-count breakdown from CalculateMGDosing.
            if (mg > 0)
                {
                if (IsMilliliterUnitVolume(drc))
                    {
                    return CalculateMLFromMGDosing(drc, frequencyPerDay, mg);
                    }
                else
                    {
                    return CalculateMGDosing(drc, mg);
                    }
                }
            else
                {
                return string.Empty;
                }
            }
        }
    }
