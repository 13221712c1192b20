/*
 * Records one care-management log entry for a patient and provider as typed columns. These include
 * the program flags (IsAPCM, IsBHI, IsCCM, IsCPO, BHICOCM, BHIGeneral), Sent and Received,
 * approval, the log date and the message it came from. Every property is a plain GetValue/SetValue
 * pass-through, so no flag is derived from another or checked against the others. The factory only
 * binds to an ObjectContext.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class PatientCareManagementLog : EntityObject
    {
        /// <summary>
        /// IsDelete is an ordinary column; nothing here filters out rows that carry it.
        /// </summary>
        public bool IsDelete { get { return GetValue<bool>(); } set { SetValue(value); } }
        public Guid PatientCareManagementLogUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public bool BHICOCM { get { return GetValue<bool>(); } set { SetValue(value); } }
        public bool BHIGeneral { get { return GetValue<bool>(); } set { SetValue(value); } }
        public bool IsAPCM { get { return GetValue<bool>(); } set { SetValue(value); } }
        public bool IsApproved { get { return GetValue<bool>(); } set { SetValue(value); } }
        public bool IsBHI { get { return GetValue<bool>(); } set { SetValue(value); } }
        public bool IsCCM { get { return GetValue<bool>(); } set { SetValue(value); } }
        public bool IsCPO { get { return GetValue<bool>(); } set { SetValue(value); } }
        public Guid LastModifiedByUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public DateTime LastModifiedDate { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        public DateTime LogDate { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        /// <summary>
        /// LogMinutesNull and MedicalDecisionComplexityHighOrMedium are stored as strings rather
        /// than numbers or flags, so callers must read any numeric or yes/no meaning out of the
        /// text.
        /// </summary>
        public string LogMinutesNull { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid LoggedFromMessageUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string MedicalDecisionComplexityHighOrMedium { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid PatientUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid ProviderUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public bool Received { get { return GetValue<bool>(); } set { SetValue(value); } }
        public bool Sent { get { return GetValue<bool>(); } set { SetValue(value); } }
    }

    public class PatientCareManagementLogFactory : ObjectFactory<PatientCareManagementLog>
    {
        public PatientCareManagementLogFactory(ObjectContext context) : base(context) { }
    }
}
