/*
 * Records one history row for a patient's medical device. It has the row's own active and inactive
 * dates and the device's dates, a status key, the GMDN name and notes. Grouping, current-row and
 * sequence columns are exposed through properties and named constants for queries.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class PatientMedicalDeviceHistory : EntityObject
    {
        public Guid PatientMedicalDeviceHistoryUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public NeoDate ActiveDate { get { return GetValue<NeoDate>(); } set { SetValue(value); } }
        /// <summary>
        /// DeviceActiveDate and DeviceInactiveDate are columns separate from the row's own
        /// ActiveDate and InactiveDate.
        /// </summary>
        public NeoDate DeviceActiveDate { get { return GetValue<NeoDate>(); } set { SetValue(value); } }
        public NeoDate DeviceInactiveDate { get { return GetValue<NeoDate>(); } set { SetValue(value); } }
        public string GmdnPTName { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid GroupingUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public NeoDate InactiveDate { get { return GetValue<NeoDate>(); } set { SetValue(value); } }
        public bool IsCurrentHistoryRow { get { return GetValue<bool>(); } set { SetValue(value); } }
        public bool IsDelete { get { return GetValue<bool>(); } set { SetValue(value); } }
        public Guid LastModifiedByUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid MedicalDeviceStatusUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string Notes { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid PatientUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        /// <summary>
        /// Sequence is a DateTime here, not an int as in the note and diagnosis histories.
        /// </summary>
        public DateTime Sequence { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        public Guid VisitUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        /// <summary>
        /// Property names as constants for code that queries by grouping, current row, patient or
        /// sequence. Each must stay equal to its property's column name.
        /// </summary>
        public static class PropertyNames { public const string GroupingUid = "GroupingUid"; public const string IsCurrentHistoryRow = "IsCurrentHistoryRow"; public const string PatientUid = "PatientUid"; public const string Sequence = "Sequence"; }
    }

    public class PatientMedicalDeviceHistoryFactory : ObjectFactory<PatientMedicalDeviceHistory>
    {
        public PatientMedicalDeviceHistoryFactory(ObjectContext context) : base(context) { }
    }
}
