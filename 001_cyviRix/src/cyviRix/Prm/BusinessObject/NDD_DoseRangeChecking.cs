/*
 * Carries one dose range row as plain settable properties. Unit texts and messages are strings;
 * amounts are nullable decimals, each with a read-only companion; two required flags are plain
 * bools. The class has no behavior or fetch method of its own. Whatever fills it can set only the
 * strings, the flags and the ...Null properties, since the plain amount properties have no setter.
 */
using System;
using System.Collections.Generic;
using Neo.Core;

namespace cyviRix.Prm.BusinessObject
{
    /// <summary>
    /// The dose range the drug database gives for a drug at the patient's age, weight and body surface area, with the order's units.
    /// A value the database leaves empty reads null in its ...Null property and 0 (false) in the plain one.
    /// </summary>
    public class NDD_DoseRangeChecking
    {
        /// <summary>
        /// Plain text: no property here derives from it or from the unit strings.
        /// </summary>
        public string ErrorMsg { get; set; }
        public string Ingredient_Strength_UOM_Abbr { get; set; }
        public string Ingredient_Volume_UOM_Abbr { get; set; }
        public string MasterDoseType { get; set; }
        /// <summary>
        /// Unit strings are separate from the amounts and are never defaulted, so an empty unit
        /// stays null.
        /// </summary>
        public string ModuleLowDoseFormUnits { get; set; }
        public string ModuleLowDoseUnits { get; set; }
        public string RangeHighDoseFormUnits { get; set; }
        public string RangeHighDoseUnits { get; set; }
        public string RangeLowDoseFormUnits { get; set; }
        public string RangeLowDoseUnits { get; set; }
        /// <summary>
        /// Every ...Null and plain pair works the same way. For example, AdjustedHighDoseNull 12.5
        /// reads 12.5 in AdjustedHighDose, and null reads 0. Code that must tell a missing limit
        /// from a real zero therefore has to test the ...Null property.
        /// </summary>
        public decimal? AdjustedHighDoseNull { get; set; }
        public decimal AdjustedHighDose { get { return AdjustedHighDoseNull ?? default(decimal); } }
        public decimal? AdjustedLowDoseNull { get; set; }
        public decimal AdjustedLowDose { get { return AdjustedLowDoseNull ?? default(decimal); } }
        public decimal? AdjustedMaximumDosePerDayNull { get; set; }
        public decimal AdjustedMaximumDosePerDay { get { return AdjustedMaximumDosePerDayNull ?? default(decimal); } }
        public decimal? AdjustedMaximumSingleDoseNull { get; set; }
        public decimal AdjustedMaximumSingleDose { get { return AdjustedMaximumSingleDoseNull ?? default(decimal); } }
        public decimal? AdjustedNTEAmountPerSingleDoseNull { get; set; }
        public decimal AdjustedNTEAmountPerSingleDose { get { return AdjustedNTEAmountPerSingleDoseNull ?? default(decimal); } }
        /// <summary>
        /// The patient measures sit among the range values in the same nullable form, so an unknown
        /// area or weight reads 0 in BodySurfaceArea or WeightKg.
        /// </summary>
        public decimal? BodySurfaceAreaNull { get; set; }
        public decimal BodySurfaceArea { get { return BodySurfaceAreaNull ?? default(decimal); } }
        public decimal? HighDurationNull { get; set; }
        public decimal HighDuration { get { return HighDurationNull ?? default(decimal); } }
        public decimal? HighFrequencyNull { get; set; }
        public decimal HighFrequency { get { return HighFrequencyNull ?? default(decimal); } }
        public decimal? Ingredient_StrengthNull { get; set; }
        public decimal Ingredient_Strength { get { return Ingredient_StrengthNull ?? default(decimal); } }
        public decimal? Ingredient_VolumeNull { get; set; }
        public decimal Ingredient_Volume { get { return Ingredient_VolumeNull ?? default(decimal); } }
        public decimal? LowDurationNull { get; set; }
        public decimal LowDuration { get { return LowDurationNull ?? default(decimal); } }
        public decimal? LowFrequencyNull { get; set; }
        public decimal LowFrequency { get { return LowFrequencyNull ?? default(decimal); } }
        public decimal? RangeHighDoseNull { get; set; }
        public decimal RangeHighDose { get { return RangeHighDoseNull ?? default(decimal); } }
        public decimal? RangeHighDoseFormNull { get; set; }
        public decimal RangeHighDoseForm { get { return RangeHighDoseFormNull ?? default(decimal); } }
        public decimal? RangeLowDoseNull { get; set; }
        public decimal RangeLowDose { get { return RangeLowDoseNull ?? default(decimal); } }
        public decimal? RangeLowDoseFormNull { get; set; }
        public decimal RangeLowDoseForm { get { return RangeLowDoseFormNull ?? default(decimal); } }
        public decimal? WeightKgNull { get; set; }
        public decimal WeightKg { get { return WeightKgNull ?? default(decimal); } }
        /// <summary>
        /// HIC_SEQN, MasterMedRouteId and MasterDiseaseId are ids kept as nullable decimals, so an
        /// empty one reads 0 in its plain property rather than signalling a missing id.
        /// </summary>
        public decimal? HIC_SEQNNull { get; set; }
        public decimal HIC_SEQN { get { return HIC_SEQNNull ?? default(decimal); } }
        public decimal? MasterMedRouteIdNull { get; set; }
        public decimal MasterMedRouteId { get { return MasterMedRouteIdNull ?? default(decimal); } }
        public decimal? MasterDiseaseIdNull { get; set; }
        public decimal MasterDiseaseId { get { return MasterDiseaseIdNull ?? default(decimal); } }
        /// <summary>
        /// These two flags have no nullable form: they start false and stay false unless set.
        /// </summary>
        public bool BodySurfaceAreaRequired { get; set; }
        public bool WeightRequired { get; set; }

    }
}
