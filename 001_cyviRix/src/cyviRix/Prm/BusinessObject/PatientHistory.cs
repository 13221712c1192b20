using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class PatientHistory : EntityObject
    {
        public Guid PatientHistoryUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public DateTime ActiveDate { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        public Guid ActiveStateUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public int HistoryGroupDisplayOrder { get { return GetValue<int>(); } set { SetValue(value); } }
        public string HistoryGroupName { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid HistoryGroupUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public DateTime? InactiveDate { get { return GetValue<DateTime?>(); } set { SetValue(value); } }
        public bool IsActive { get { return GetValue<bool>(); } set { SetValue(value); } }
        public bool IsPatientInput { get { return GetValue<bool>(); } set { SetValue(value); } }
        public DateTime LastModifiedDate { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        public string Notes { get { return GetValue<string>(); } set { SetValue(value); } }
        public DateTime OriginCreateTime { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        public IEntityObjectList<PatientHistoryDetail> PatientHistoryDetailPatientHistory { get { return GetRelatedObjects<PatientHistoryDetail>("PatientHistoryUid"); } }
        /// <summary>The PatientTakesNoMedication column (the name is taken by the static look-up).</summary>
        public bool TakesNoMedication { get { return GetValue<bool>("PatientTakesNoMedication"); } set { SetValue(value, "PatientTakesNoMedication"); } }
        public Guid PatientUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public int QuestionDisplayOrder { get { return GetValue<int>(); } set { SetValue(value); } }
        public Guid QuestionUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Visit Visit { get { return GetRelatedObject<Visit>("VisitUid"); } set { SetRelatedObject("VisitUid", value); } }
        public Guid VisitUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        /// <summary>The patient's current "takes no medication" row (medication history group, not inactivated), null when there is none.</summary>
        public static PatientHistory GetPatientTakesNoMedication(ObjectContext objectContext, Guid patientUid)
        {
            return new PatientHistoryFactory(objectContext).FindFirst("PatientUid = {0} and HistoryGroupUid = {1} and InactiveDate = {2}", patientUid, SystemGuid.HistoryGroupMedicationHistory, null);
        }

        /// <summary>Whether the patient is recorded as taking no medication (the last argument, passed false by the callers, is not used).</summary>
        public static bool PatientTakesNoMedication(ObjectContext objectContext, Guid patientUid, bool notUsed = false)
        {
            var row = GetPatientTakesNoMedication(objectContext, patientUid);
            return row != null && row.TakesNoMedication;
        }

        /// <summary>Whether any of the patient's medications is active on <paramref name="visitDate"/> (the last three arguments, passed null and false by the callers, are not used).</summary>
        public static bool HasActiveMeds(ObjectContext objectContext, Guid patientUid, Guid visitUid, NeoDate visitDate, object notUsed1, object notUsed2, bool notUsed3 = false)
        {
            DateTime date = visitDate.HasValue ? visitDate.Value : DateTime.Today;
            foreach (RelPatientMedication medication in new RelPatientMedicationFactory(objectContext).Find("PatientUid = {0}", patientUid))
            {
                if (medication.IsActiveDrug(date))
                    return true;
            }
            return false;
        }

        /// <summary>Records whether the patient takes no medication, on the current row or a new one dated <paramref name="visitDate"/> (the last three arguments, passed null and false by the callers, are not used).</summary>
        public static void SetPatientTakesNoMedication(ObjectContext objectContext, Guid patientUid, Guid visitUid, Visit visit, NeoDate visitDate, bool patientTakesNoMedication, object notUsed1 = null, object notUsed2 = null, bool notUsed3 = false)
        {
            var row = GetPatientTakesNoMedication(objectContext, patientUid);
            if (row == null)
            {
                if (!patientTakesNoMedication)
                    return;
                row = new PatientHistoryFactory(objectContext).CreateObject();
                row.PatientUid = patientUid;
                row.HistoryGroupUid = SystemGuid.HistoryGroupMedicationHistory;
                row.ActiveDate = visitDate.HasValue ? visitDate.Value : DateTime.Today;
                if (visitUid != Guid.Empty)
                    row.VisitUid = visitUid;
            }
            row.TakesNoMedication = patientTakesNoMedication;
            row.LastModifiedDate = DateTime.Now;
        }
    }

    public class PatientHistoryFactory : ObjectFactory<PatientHistory>
    {
        public PatientHistoryFactory(ObjectContext context) : base(context) { }
    }
}
