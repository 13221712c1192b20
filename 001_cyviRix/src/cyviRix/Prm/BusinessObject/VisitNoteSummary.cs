/*
 * Summarizes one clinical note of a visit: patient, appointment, note type, visit date and
 * completion, each kept by the EntityObject base through GetValue and SetValue.
 * VisitNoteSummaryFactory binds the ObjectFactory base to a given ObjectContext and adds nothing
 * else.
 */
using System;
using Neo.Core;
using Neo.Framework;

namespace cyviRix.Prm.BusinessObject
{
    public class VisitNoteSummary : EntityObject
    {
        public Guid VisitNoteSummaryUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid AppointmentUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        /// <summary>
        /// ClinicalNoteType (int) and ClinicalNoteTypeUid (Guid) are stored separately, so setting
        /// one does not change the other.
        /// </summary>
        public int ClinicalNoteType { get { return GetValue<int>(); } set { SetValue(value); } }
        public Guid ClinicalNoteTypeUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public bool IsCompleted { get { return GetValue<bool>(); } set { SetValue(value); } }
        public string PatientName { get { return GetValue<string>(); } set { SetValue(value); } }
        public Guid PatientUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public DateTime VisitDate { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        public Guid VisitUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
    }

    public class VisitNoteSummaryFactory : ObjectFactory<VisitNoteSummary>
    {
        public VisitNoteSummaryFactory(ObjectContext context) : base(context) { }
    }
}
