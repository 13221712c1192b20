/*
 * Holds one pediatric range row. Unit texts are strings; amounts, weights in grams and ages in
 * days are nullable decimals paired with read-only companions that default to zero. The Module
 * values carry dose bounds and daily limits; the Master values carry weight and age bounds, the
 * single-dose limit and the weight flag. GetDoseRanges loads the rows for a drug through the
 * DrugScreening data layer's Fetch.
 */
using System;
using System.Collections.Generic;
using Neo.Core;

namespace cyviRix.Prm.BusinessObject
{
    /// <summary>
    /// A pediatric dose range of a drug's generic ingredient by age window (module) and by weight (master), from the drug database.
    /// A value the database leaves empty reads null in its ...Null property and 0 (false) in the plain one.
    /// </summary>
    public class NDD_GenericPediatricDoseRangeChecking
    {
        public string MasterDoseType { get; set; }
        public string MasterLowDoseUnits { get; set; }
        public string MasterNTEAmountPerSingleDoseUnits { get; set; }
        public string ModuleLowDoseUnits { get; set; }
        public string ModuleHighDoseUnits { get; set; }
        public string ModuleLowDoseFormUnits { get; set; }
        public string ModuleHighDoseFormUnits { get; set; }
        public string ModuleNTEDailyDoseStrengthUnits { get; set; }
        public string ModuleNTEDailyDoseFormUnits { get; set; }
        /// <summary>
        /// HIC_SEQN, MasterMedRouteId and MasterDiseaseId are ids kept as nullable decimals, so an
        /// empty one reads 0 in its plain property.
        /// </summary>
        public decimal? HIC_SEQNNull { get; set; }
        public decimal HIC_SEQN { get { return HIC_SEQNNull ?? default(decimal); } }
        public decimal? MasterMedRouteIdNull { get; set; }
        public decimal MasterMedRouteId { get { return MasterMedRouteIdNull ?? default(decimal); } }
        public decimal? MasterDiseaseIdNull { get; set; }
        public decimal MasterDiseaseId { get { return MasterDiseaseIdNull ?? default(decimal); } }
        /// <summary>
        /// Weights are in grams and ages in days. A null bound reads 0 in the plain property, so
        /// MasterMinWeightInGramsNull null and a stored 0 look the same there.
        /// </summary>
        public decimal? MasterMinWeightInGramsNull { get; set; }
        public decimal MasterMinWeightInGrams { get { return MasterMinWeightInGramsNull ?? default(decimal); } }
        public decimal? MasterMaxWeightInGramsNull { get; set; }
        public decimal MasterMaxWeightInGrams { get { return MasterMaxWeightInGramsNull ?? default(decimal); } }
        public decimal? MasterMinAgeInDaysNull { get; set; }
        public decimal MasterMinAgeInDays { get { return MasterMinAgeInDaysNull ?? default(decimal); } }
        public decimal? MasterMaxAgeInDaysNull { get; set; }
        public decimal MasterMaxAgeInDays { get { return MasterMaxAgeInDaysNull ?? default(decimal); } }
        public decimal? MasterNTEAmountPerSingleDoseNull { get; set; }
        public decimal MasterNTEAmountPerSingleDose { get { return MasterNTEAmountPerSingleDoseNull ?? default(decimal); } }
        public decimal? ModuleLowDoseNull { get; set; }
        public decimal ModuleLowDose { get { return ModuleLowDoseNull ?? default(decimal); } }
        public decimal? ModuleHighDoseNull { get; set; }
        public decimal ModuleHighDose { get { return ModuleHighDoseNull ?? default(decimal); } }
        public decimal? ModuleLowDoseFormNull { get; set; }
        public decimal ModuleLowDoseForm { get { return ModuleLowDoseFormNull ?? default(decimal); } }
        public decimal? ModuleHighDoseFormNull { get; set; }
        public decimal ModuleHighDoseForm { get { return ModuleHighDoseFormNull ?? default(decimal); } }
        public decimal? ModuleNTEDailyDoseStrengthNull { get; set; }
        public decimal ModuleNTEDailyDoseStrength { get { return ModuleNTEDailyDoseStrengthNull ?? default(decimal); } }
        public decimal? ModuleNTEDailyDoseFormNull { get; set; }
        public decimal ModuleNTEDailyDoseForm { get { return ModuleNTEDailyDoseFormNull ?? default(decimal); } }
        /// <summary>
        /// A null flag reads false in MasterIsWeightRequired; only the nullable form tells an
        /// unknown flag from a stored false.
        /// </summary>
        public bool? MasterIsWeightRequiredNull { get; set; }
        public bool MasterIsWeightRequired { get { return MasterIsWeightRequiredNull ?? default(bool); } }
        /// <summary>
        /// These two have no zero-defaulting companion, so callers see null directly when the
        /// module's age bounds are empty.
        /// </summary>
        public decimal? ModuleMinAgeInDays { get; set; }
        public decimal? ModuleMaxAgeInDays { get; set; }

        /// <summary>The ranges of a drug by medication id or GCN sequence number, narrowed by route, dose type and diagnosis where given.</summary>
        public static List<NDD_GenericPediatricDoseRangeChecking> GetDoseRanges(ObjectContext objectContext, int? medId, int gcnSeqNo, int? routeId, string doseType, string icdCode)
        {
            // Absent ids and absent strings are sent differently. A null medId or routeId boxes to
            // null and is replaced by DBNull.Value, while a null doseType or icdCode becomes an
            // empty string; gcnSeqNo is always sent. Example: (ctx, null, 5, null, null, null)
            // sends @MEDID DBNull, @GCNSeqNo 5, @RouteID DBNull, @DoseType "" and @ICDCode "".
            return DataAccessLayer.DrugScreening.Fetch<NDD_GenericPediatricDoseRangeChecking>(objectContext, "NDD_GenericPediatricDoseRangeChecking",
                "@MEDID", (object)medId ?? DBNull.Value, "@GCNSeqNo", gcnSeqNo, "@RouteID", (object)routeId ?? DBNull.Value, "@DoseType", doseType ?? string.Empty, "@ICDCode", icdCode ?? string.Empty);
        }
    }
}
