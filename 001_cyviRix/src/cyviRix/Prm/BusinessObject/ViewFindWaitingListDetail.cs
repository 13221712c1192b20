/*
 * Holds one waiting-list entry. It links an appointment, a patient, a provider, a service site and
 * a priority. For each linked record it keeps both a Uid and the display text.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class ViewFindWaitingListDetail : EntityObject
    {
        /// <summary>
        /// The Uid columns below are non-nullable Guids. A detail row holds a value for each link.
        /// </summary>
        public Guid AppointmentUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string Color { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Gender { get { return GetValue<string>(); } set { SetValue(value); } }
        public int MedicalRecordNumber { get { return GetValue<int>(); } set { SetValue(value); } }
        /// <summary>
        /// PatientDOB is a DateTime, while the patient views above hold birthdates as NeoDate.
        /// </summary>
        public DateTime PatientDOB { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        public Guid PatientUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public int PreferredContactPhoneNumber { get { return GetValue<int>(); } set { SetValue(value); } }
        /// <summary>
        /// Priority and PriorityDescription are the display side of WaitingListPriorityUid. Keep
        /// them in step with that Uid.
        /// </summary>
        public string Priority { get { return GetValue<string>(); } set { SetValue(value); } }
        public string PriorityDescription { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// ProviderName and ServiceSiteName pair with ProviderUid and ServiceSiteUid below in the
        /// same way.
        /// </summary>
        public string ProviderName { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid ProviderUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string ServiceSiteName { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid ServiceSiteUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        /// <summary>
        /// StartDateTime is non-nullable, so a detail row cannot hold an unscheduled entry through
        /// it.
        /// </summary>
        public DateTime StartDateTime { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        public Guid WaitingListDetailUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid WaitingListPriorityUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }
}
