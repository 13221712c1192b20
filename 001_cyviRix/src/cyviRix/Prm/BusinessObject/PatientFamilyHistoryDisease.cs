/*
 * Maps one disease entry under a family-history relative, with the disease link, the age at onset,
 * the flags and the notes. It points to its parent only through the PatientFamilyHistoryUid
 * column. The factory only binds to an ObjectContext.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class PatientFamilyHistoryDisease : EntityObject
    {
        public Guid PatientFamilyHistoryDiseaseUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public DateTime ActiveDate { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        /// <summary>
        /// Age at onset is kept as a string column, written with TimeFrame.XmlOf and read back
        /// through TimeFrame.Of.
        /// </summary>
        public TimeFrame AgeAtOnsetTimeFrame { get { return TimeFrame.Of(this, GetValue<string>()); } set { SetValue(TimeFrame.XmlOf(value)); } }
        public bool Denies { get { return GetValue<bool>(); } set { SetValue(value); } }
        public ListDisease Disease { get { return GetRelatedObject<ListDisease>("DiseaseUid"); } set { SetRelatedObject("DiseaseUid", value); } }
        public Guid DiseaseUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public DateTime InactiveDate { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        /// <summary>
        /// Denies and IsCauseOfDeath are separate flags; nothing here rejects a row that has both
        /// set.
        /// </summary>
        public bool IsCauseOfDeath { get { return GetValue<bool>(); } set { SetValue(value); } }
        public string Name { get { return GetValue<string>(); } set { SetValue(value); } }
        public string Notes { get { return GetValue<string>(); } set { SetValue(value); } }
        /// <summary>
        /// This is a plain key to the parent; no navigation property back to PatientFamilyHistory
        /// is declared here, only the parent's child list.
        /// </summary>
        public Guid PatientFamilyHistoryUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public DateTime RecordDateTime { get { return GetValue<DateTime>(); } set { SetValue(value); } }
    }

    public class PatientFamilyHistoryDiseaseFactory : ObjectFactory<PatientFamilyHistoryDisease>
    {
        public PatientFamilyHistoryDiseaseFactory(ObjectContext context) : base(context) { }
    }
}
