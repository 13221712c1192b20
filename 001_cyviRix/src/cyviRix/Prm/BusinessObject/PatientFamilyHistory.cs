/*
 * Maps one family-history relative of a patient: the relationship, which side of the family they
 * belong to, birth and death time frames, notes, and the diseases listed for that relative. Those
 * diseases come back as a child list of PatientFamilyHistoryDisease rows keyed by
 * PatientFamilyHistoryUid. Every property is a plain column pass-through, so nothing here derives
 * or checks one value against another.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class PatientFamilyHistory : EntityObject
    {
        public Guid PatientFamilyHistoryUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        /// <summary>
        /// ActiveDate is a NeoDate while InactiveDate is a plain DateTime, so the two dates of one
        /// row are read through different types.
        /// </summary>
        public NeoDate ActiveDate { get { return GetValue<NeoDate>(); } set { SetValue(value); } }
        /// <summary>
        /// Both time frames are string columns: the setter stores TimeFrame.XmlOf(value), and the
        /// getter rebuilds a TimeFrame from that string with TimeFrame.Of.
        /// </summary>
        public TimeFrame BirthTimeFrame { get { return TimeFrame.Of(this, GetValue<string>()); } set { SetValue(TimeFrame.XmlOf(value)); } }
        public TimeFrame DeathTimeFrame { get { return TimeFrame.Of(this, GetValue<string>()); } set { SetValue(TimeFrame.XmlOf(value)); } }
        public ListHxRelationship HxRelationship { get { return GetRelatedObject<ListHxRelationship>("HxRelationshipUid"); } set { SetRelatedObject("HxRelationshipUid", value); } }
        public Guid HxRelationshipUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public DateTime InactiveDate { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        public bool IsDelete { get { return GetValue<bool>(); } set { SetValue(value); } }
        /// <summary>
        /// IsMaternal and IsPaternal are independent flags; nothing here stops both, or neither,
        /// from being set.
        /// </summary>
        public bool IsMaternal { get { return GetValue<bool>(); } set { SetValue(value); } }
        public bool IsPaternal { get { return GetValue<bool>(); } set { SetValue(value); } }
        public bool IsPatientInput { get { return GetValue<bool>(); } set { SetValue(value); } }
        public string Name { get { return GetValue<string>(); } set { SetValue(value); } }
        public bool NoKnownDisease { get { return GetValue<bool>(); } set { SetValue(value); } }
        public string Notes { get { return GetValue<string>(); } set { SetValue(value); } }
        public IEntityObjectList<PatientFamilyHistoryDisease> PatientFamilyHistoryDiseasePatientFamilyHistory { get { return GetRelatedObjects<PatientFamilyHistoryDisease>("PatientFamilyHistoryUid"); } }
        public Guid PatientUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public DateTime RecordDateTime { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        /// <summary>
        /// This reads the same RecordDateTime column by name as DateTime?, so an unset record time
        /// comes back as null.
        /// </summary>
        public DateTime? RecordDateTimeNull { get { return GetValue<DateTime?>("RecordDateTime"); } set { SetValue(value, "RecordDateTime"); } }
    }

    public class PatientFamilyHistoryFactory : ObjectFactory<PatientFamilyHistory>
    {
        public PatientFamilyHistoryFactory(ObjectContext context) : base(context) { }
    }
}
