/*
 * Exposes one row of a visit filter view. It holds the visit's date, type, completion flag and
 * reason; the patient's name, birthdate and record number; and the provider, service site,
 * appointment and clinical note type. Where both exist, a display string sits next to its Uid.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ViewVisitFilter : EntityObject
    {
        public Guid AppointmentStatusUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid AppointmentTypeUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid AppointmentUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        /// <summary>
        /// Birthdate is a string, not a date, so sorting or comparing it follows text order.
        /// </summary>
        public string Birthdate { get { return GetValue<string>(); } set { SetValue(value); } }
        public string ClinicalNoteType { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid ClinicalNoteTypeUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string FullName { get { return GetValue<string>(); } set { SetValue(value); } }
        public bool IsCompleted { get { return GetValue<bool>(); } set { SetValue(value); } }
        public string LastModifiedBy { get { return GetValue<string>(); } set { SetValue(value); } }
        public int MedicalRecordNumber { get { return GetValue<int>(); } set { SetValue(value); } }
        public Guid PatientUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string Provider { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid ProviderUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string Reason { get { return GetValue<string>(); } set { SetValue(value); } }
        public int ScheduleType { get { return GetValue<int>(); } set { SetValue(value); } }
        /// <summary>
        /// ScheduleTypeNull reads the ScheduleType column as int?, so a visit without a schedule
        /// type shows null; ScheduleType gives the same column as int.
        /// </summary>
        public int? ScheduleTypeNull { get { return GetValue<int?>("ScheduleType"); } set { SetValue(value, "ScheduleType"); } }
        public string ServiceSite { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid ServiceSiteUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public DateTime VisitDate { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        public string VisitTypeName { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid VisitUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }
}
