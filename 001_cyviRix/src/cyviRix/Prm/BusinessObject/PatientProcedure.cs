/*
 * Maps a patient procedure record onto the entity base class: each property reads or writes one
 * named stored value through GetValue and SetValue, and the class also fulfils IPatientProcedure.
 */
using System;
using Neo.Core;
using Neo.Framework;
using cyviRix.Prm.BusinessObject.Interfaces;

namespace cyviRix.Prm.BusinessObject
{
    public class PatientProcedure : EntityObject, IPatientProcedure
    {
        public Guid PatientProcedureUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public string FullDescription { get { return GetValue<string>(); } set { SetValue(value); } }
        public bool IsProcessed { get { return GetValue<bool>(); } set { SetValue(value); } }
        public DateTime LastModifiedDate { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        public Guid ProcedureHistoryTermUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public Guid ProcedureUid { get { return GetValue<Guid>(); } set { SetValue(value); } }
        public DateTime RecordDateTime { get { return GetValue<DateTime>(); } set { SetValue(value); } }
        /// <summary>
        /// Passes the name explicitly so it reads and writes the same RecordDateTime value as the
        /// property above, but typed as a nullable DateTime.
        /// </summary>
        public DateTime? RecordDateTimeNull { get { return GetValue<DateTime?>("RecordDateTime"); } set { SetValue(value, "RecordDateTime"); } }
        public DateTime SortDate { get { return GetValue<DateTime>(); } set { SetValue(value); } }
    }
}
