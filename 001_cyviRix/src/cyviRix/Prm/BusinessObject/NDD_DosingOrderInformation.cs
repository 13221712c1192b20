/*
 * Holds one dosing order row: text descriptions, bounds for dose, form, duration, frequency and
 * interval, an age range in days, DXID and a default flag. Each numeric or flag value comes as a
 * nullable settable property plus a read-only companion that maps null to 0 or false.
 * GetDosingOrderInformation loads the rows for a drug through the DrugScreening data layer's
 * Fetch, filling these properties from the procedure's result.
 */
using System.Collections.Generic;
using Neo.Core;

namespace cyviRix.Prm.BusinessObject
{
    /// <summary>
    /// One dosing order the drug database holds for a drug, by indication (DXID) and age range. A value the database
    /// leaves empty reads null in its ...Null property and 0 (false) in the plain one.
    /// </summary>
    public class NDD_DosingOrderInformation
    {
        public string AdditionalInstructions { get; set; }
        public string DoseFormHighUnitDescription { get; set; }
        public string DoseFormLowUnitDescription { get; set; }
        public string DoseHighUnitDescription { get; set; }
        public string DoseLowUnitDescription { get; set; }
        public string DurationHighUnitDescription { get; set; }
        public string DurationLowUnitDescription { get; set; }
        public string FullOrderText { get; set; }
        public string IntervalHighUnitDescription { get; set; }
        public string IntervalLowUnitDescription { get; set; }
        public string IndicationDescription { get; set; }
        public decimal? DoseFormHighNull { get; set; }
        public decimal DoseFormHigh { get { return DoseFormHighNull ?? 0; } }
        public decimal? DoseFormLowNull { get; set; }
        public decimal DoseFormLow { get { return DoseFormLowNull ?? 0; } }
        public decimal? DoseHighNull { get; set; }
        public decimal DoseHigh { get { return DoseHighNull ?? 0; } }
        public decimal? DoseLowNull { get; set; }
        public decimal DoseLow { get { return DoseLowNull ?? 0; } }
        public decimal? DurationHighNull { get; set; }
        public decimal DurationHigh { get { return DurationHighNull ?? 0; } }
        public decimal? DurationLowNull { get; set; }
        public decimal DurationLow { get { return DurationLowNull ?? 0; } }
        public decimal? FrequencyHighNull { get; set; }
        public decimal FrequencyHigh { get { return FrequencyHighNull ?? 0; } }
        public decimal? FrequencyLowNull { get; set; }
        public decimal FrequencyLow { get { return FrequencyLowNull ?? 0; } }
        public decimal? IntervalHighNull { get; set; }
        public decimal IntervalHigh { get { return IntervalHighNull ?? 0; } }
        public decimal? IntervalLowNull { get; set; }
        public decimal IntervalLow { get { return IntervalLowNull ?? 0; } }
        /// <summary>
        /// Ages and DXID are whole numbers (int?), unlike the decimal bounds. A null age bound
        /// reads 0 in AgeInDaysLow or AgeInDaysHigh, the same as a stored 0 days.
        /// </summary>
        public int? AgeInDaysHighNull { get; set; }
        public int AgeInDaysHigh { get { return AgeInDaysHighNull ?? 0; } }
        public int? AgeInDaysLowNull { get; set; }
        public int AgeInDaysLow { get { return AgeInDaysLowNull ?? 0; } }
        public int? DXIDNull { get; set; }
        public int DXID { get { return DXIDNull ?? 0; } }
        /// <summary>
        /// Both null and false read false in DefaultDosingOrder, so only DefaultDosingOrderNull
        /// tells an unknown flag from a stored false.
        /// </summary>
        public bool? DefaultDosingOrderNull { get; set; }
        public bool DefaultDosingOrder { get { return DefaultDosingOrderNull ?? false; } }

        /// <summary>The drug's dosing orders for the patient's age and diagnosis (either may be left out: 0, empty), ordered by DXID.</summary>
        public static List<NDD_DosingOrderInformation> GetDosingOrderInformation(ObjectContext objectContext, int ageInDays, string icdCode, int medId, int gcnSeqNo)
        {
            // Runs the "NDD_DosingOrderInformation" procedure with name and value pairs. A null
            // icdCode is sent as an empty string, while ageInDays, medId and gcnSeqNo go through
            // unchanged. Example: (ctx, 0, null, 1234, 0) sends @AgeInDays 0, @ICDCode "", @MEDID
            // 1234 and @GCNSeqNo 0.
            return DataAccessLayer.DrugScreening.Fetch<NDD_DosingOrderInformation>(objectContext, "NDD_DosingOrderInformation",
                "@AgeInDays", ageInDays, "@ICDCode", icdCode ?? string.Empty, "@MEDID", medId, "@GCNSeqNo", gcnSeqNo);
        }
    }
}
