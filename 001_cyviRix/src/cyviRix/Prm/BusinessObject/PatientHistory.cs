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
        public Guid GetPatientTakesNoMedication { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public bool HasActiveMeds { get { return GetValue<bool>(); } set { SetValue(value); } }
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
        public bool PatientTakesNoMedication { get { return GetValue<bool>(); } set { SetValue(value); } }
        public Guid PatientUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public int QuestionDisplayOrder { get { return GetValue<int>(); } set { SetValue(value); } }
        public Guid QuestionUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public bool SetPatientTakesNoMedication { get { return GetValue<bool>(); } set { SetValue(value); } }
        public Visit Visit { get { return GetRelatedObject<Visit>("VisitUid"); } set { SetRelatedObject("VisitUid", value); } }
        public Guid VisitUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }

    public class PatientHistoryFactory : ObjectFactory<PatientHistory>
    {
        public PatientHistoryFactory(ObjectContext context) : base(context) { }
    }
}
