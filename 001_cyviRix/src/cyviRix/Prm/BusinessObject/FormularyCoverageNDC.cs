/*
 * Holds one NDC formulary coverage row, with its age and quantity limits, step therapy details and
 * coverage messages. Most limits are kept as strings, each with a separate qualifier string, so
 * units and meaning are left to callers. Dates and the step count come in two forms: a plain
 * property, and a ...Null twin that reads the same stored column as a nullable value. A factory
 * bound to an object context makes these rows.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class FormularyCoverageNDC : EntityObject
    {
        public string CoverageListType { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// AgeMax and AgeMin are strings, so comparing either to an age needs a parse by the
        /// caller; each pairs with its own qualifier below it.
        /// </summary>
        public string AgeMax { get { return GetValue<string>(); } set { SetValue(value); } }
        public string AgeMaxQualifier { get { return GetValue<string>(); } set { SetValue(value); } }
        public string AgeMin { get { return GetValue<string>(); } set { SetValue(value); } }
        public string AgeMinQualifier { get { return GetValue<string>(); } set { SetValue(value); } }
        public DateTime QuantityEndDate { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        /// <summary>
        /// Reads and writes the same QuantityEndDate column as the property above, but as
        /// DateTime?, so a missing date shows as null and null can be assigned.
        /// </summary>
        public DateTime? QuantityEndDateNull { get { return GetValue<DateTime?>("QuantityEndDate"); } set { SetValue(value, "QuantityEndDate"); } }
        public string QuantityMax { get { return GetValue<string>(); } set { SetValue(value); } }
        public string QuantityMaxQualifier { get { return GetValue<string>(); } set { SetValue(value); } }
        public DateTime QuantityStartDate { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        /// <summary>
        /// Same pairing as QuantityEndDateNull, here for the QuantityStartDate column.
        /// </summary>
        public DateTime? QuantityStartDateNull { get { return GetValue<DateTime?>("QuantityStartDate"); } set { SetValue(value, "QuantityStartDate"); } }
        public string QuantityTimePeriod { get { return GetValue<string>(); } set { SetValue(value); } }
        public string QuantityUnits { get { return GetValue<string>(); } set { SetValue(value); } }
        public string ResourceLinkType { get { return GetValue<string>(); } set { SetValue(value); } }
        public string StepClassID { get { return GetValue<string>(); } set { SetValue(value); } }
        public string StepDiagnosisCode { get { return GetValue<string>(); } set { SetValue(value); } }
        public string StepDiagnosisQualifier { get { return GetValue<string>(); } set { SetValue(value); } }
        public string StepNDC { get { return GetValue<string>(); } set { SetValue(value); } }
        public int StepNumberOfDrugsToTry { get { return GetValue<int>(); } set { SetValue(value); } }
        /// <summary>
        /// Nullable view of the StepNumberOfDrugsToTry column; use it instead of the int form
        /// wherever the count may be missing.
        /// </summary>
        public int? StepNumberOfDrugsToTryNull { get { return GetValue<int?>("StepNumberOfDrugsToTry"); } set { SetValue(value, "StepNumberOfDrugsToTry"); } }
        public string StepOrder { get { return GetValue<string>(); } set { SetValue(value); } }
        public string StepSubClassID { get { return GetValue<string>(); } set { SetValue(value); } }
        public string TextMessageLong { get { return GetValue<string>(); } set { SetValue(value); } }
        public string TextMessageShort { get { return GetValue<string>(); } set { SetValue(value); } }
        public string TextMessageType { get { return GetValue<string>(); } set { SetValue(value); } }
        public string URL { get { return GetValue<string>(); } set { SetValue(value); } }
    }

    public class FormularyCoverageNDCFactory : ObjectFactory<FormularyCoverageNDC>
    {
        public FormularyCoverageNDCFactory(ObjectContext context) : base(context) { }
    }
}
