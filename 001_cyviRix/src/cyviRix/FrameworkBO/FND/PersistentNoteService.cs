/*
 * Stores and reads dated versions of a patient's persistent notes. Every public member picks its
 * rows through Notes, either by data type name or by problem grouping plus an optional note
 * grouping. Current then picks the version active on a date, and History lists the versions
 * started by a date. Add checks that the patient exists, ends the version active on the new date
 * and creates the next one in the same context; nothing here saves, so the caller must save.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using cyviRix.FrameworkBO.Interfaces;
using cyviRix.Prm.BusinessObject;
using Neo.Core;

namespace cyviRix.FrameworkBO.FND
{
    /// <summary>
    /// A patient's persistent notes (problem stories, note verbs, ...), each a history of PatientPersistentNoteHistory
    /// rows of one GroupingUid: a new version is a new row active from its date, and the row it replaces ends there.
    /// A note is found by its data type, or by the problem's grouping (PPDHGroupingUid) and the note's own grouping
    /// (PPHGroupingUid, Guid.Empty for any).
    /// </summary>
    public class PersistentNoteService : IPersistentNoteService
    {
        public PatientPersistentNoteHistory AddPersistentNote(ObjectContext objectContext, Guid patientUid, PatientPersistentNoteHistoryBase.DataTypeIds dataTypeId, NeoDate asOfDate, string html)
        {
            // The data type overloads pass empty groupings, so PPDHGroupingUid plays no part in
            // matching. The new row's grouping comes from the replaced version, or a fresh Guid
            // when there is none.
            return Add(objectContext, patientUid, DataType(dataTypeId), Guid.Empty, Guid.Empty, asOfDate, html);
        }

        public PatientPersistentNoteHistory AddPersistentNote(ObjectContext objectContext, Guid patientUid, Guid PPDHGroupingUid, Guid PPHGroupingUid, NeoDate asOfDate, string html)
        {
            // A null data type makes Notes match on PPDHGroupingUid instead, and the new row's
            // DataTypeId stays null.
            return Add(objectContext, patientUid, null, PPDHGroupingUid, PPHGroupingUid, asOfDate, html);
        }

        public PatientPersistentNoteHistory CurrentPersistentNote(ObjectContext objectContext, Guid patientUid, PatientPersistentNoteHistoryBase.DataTypeIds dataTypeId, NeoDate asOfDate)
        {
            return Current(Notes(objectContext, patientUid, DataType(dataTypeId), Guid.Empty, Guid.Empty), asOfDate);
        }

        public PatientPersistentNoteHistory CurrentPersistentNote(ObjectContext objectContext, Guid patientUid, Guid PPDHGroupingUid, Guid PPHGroupingUid, NeoDate asOfDate)
        {
            return Current(Notes(objectContext, patientUid, null, PPDHGroupingUid, PPHGroupingUid), asOfDate);
        }

        public List<PatientPersistentNoteHistory> CompletePersistentNoteHistory(ObjectContext objectContext, Guid patientUid, PatientPersistentNoteHistoryBase.DataTypeIds dataTypeId, NeoDate asOfDate)
        {
            return History(Notes(objectContext, patientUid, DataType(dataTypeId), Guid.Empty, Guid.Empty), asOfDate);
        }

        public List<PatientPersistentNoteHistory> CompletePersistentNoteHistory(ObjectContext objectContext, Guid patientUid, Guid PPDHGroupingUid, Guid PPHGroupingUid, NeoDate asOfDate)
        {
            return History(Notes(objectContext, patientUid, null, PPDHGroupingUid, PPHGroupingUid), asOfDate);
        }

        public PatientPersistentNoteHistory UpdatePersistentNote(ObjectContext objectContext, PatientPersistentNoteHistory ppnh, string html)
        {
            // The patient may be given by either its PatientUid or its PersonUid. After that
            // check, the row's HTML is changed in place, with no new version and no save.
            if (new PatientFactory(objectContext).FindFirst("PatientUid = {0} OR PersonUid = {0}", ppnh.PatientUid) == null)
            {
                throw new InvalidOperationException("Patient " + ppnh.PatientUid + " not found.");
            }
            ppnh.NotesHTML = html;
            return ppnh;
        }

        private static string DataType(PatientPersistentNoteHistoryBase.DataTypeIds dataTypeId)
        {
            // DataTypeId holds the enum member's name, not its number, and is compared against
            // that name.
            return dataTypeId.ToString();
        }

        private static List<PatientPersistentNoteHistory> Notes(ObjectContext objectContext, Guid patientUid, string dataTypeId, Guid PPDHGroupingUid, Guid PPHGroupingUid)
        {
            // All of the patient's rows are fetched and then filtered in memory. Ended versions
            // are kept so that Current and History can choose by date.
            return new PatientPersistentNoteHistoryFactory(objectContext).Find("PatientUid = {0}", patientUid)
                .Where(n => dataTypeId != null ? n.DataTypeId == dataTypeId : n.PPDHGroupingUid == PPDHGroupingUid)
                .Where(n => PPHGroupingUid == Guid.Empty || n.GroupingUid == PPHGroupingUid)
                .ToList();
        }

        private static bool IsNone(NeoDate date)
        {
            // A null reference and a NeoDate without a value both mean that no date was given.
            return ReferenceEquals(date, null) || !date.HasValue;
        }

        private static bool ActiveOn(PatientPersistentNoteHistory note, NeoDate asOfDate)
        {
            if (IsNone(asOfDate))
            {
                // With no date, only versions that were never ended count as active.
                return note.InactiveDate == null;
            }
            // Start is inclusive and end is exclusive. A version ended on day D is no longer
            // active on D, and the version that replaced it, starting on D, is active.
            return note.ActiveDate <= asOfDate.DateTime && (note.InactiveDate == null || note.InactiveDate.Value > asOfDate.DateTime);
        }

        private static PatientPersistentNoteHistory Current(List<PatientPersistentNoteHistory> notes, NeoDate asOfDate)
        {
            // When several versions are active, the latest start wins, then the highest Sequence.
            return notes.Where(n => ActiveOn(n, asOfDate)).OrderByDescending(n => n.ActiveDate).ThenByDescending(n => n.Sequence).FirstOrDefault();
        }

        private static List<PatientPersistentNoteHistory> History(List<PatientPersistentNoteHistory> notes, NeoDate asOfDate)
        {
            // Ended versions are kept and only versions starting after the date are left out. With
            // no date, every version is returned, oldest first.
            return notes.Where(n => IsNone(asOfDate) || n.ActiveDate <= asOfDate.DateTime)
                .OrderBy(n => n.ActiveDate).ThenBy(n => n.Sequence).ToList();
        }

        private static PatientPersistentNoteHistory Add(ObjectContext objectContext, Guid patientUid, string dataTypeId, Guid PPDHGroupingUid, Guid PPHGroupingUid, NeoDate asOfDate, string html)
        {
            if (new PatientFactory(objectContext).FindFirst("PatientUid = {0} OR PersonUid = {0}", patientUid) == null)
            {
                throw new InvalidOperationException("Patient " + patientUid + " not found.");
            }
            // No date means today, at midnight.
            DateTime activeDate = IsNone(asOfDate) ? DateTime.Today : asOfDate.DateTime;
            List<PatientPersistentNoteHistory> notes = Notes(objectContext, patientUid, dataTypeId, PPDHGroupingUid, PPHGroupingUid);
            // The version active on the new note's date is the one being replaced.
            PatientPersistentNoteHistory replaced = Current(notes, activeDate);

            PatientPersistentNoteHistory note = new PatientPersistentNoteHistoryFactory(objectContext).CreateObject();
            note.PatientUid = patientUid;
            note.DataTypeId = dataTypeId;
            note.PPDHGroupingUid = PPDHGroupingUid;
            // Keeping the replaced row's grouping ties the versions into one history. With nothing
            // to replace, the caller's note grouping is used, or a new Guid when it is empty.
            note.GroupingUid = replaced != null ? replaced.GroupingUid : (PPHGroupingUid != Guid.Empty ? PPHGroupingUid : Guid.NewGuid());
            note.ActiveDate = activeDate;
            // Sequence continues across all matched rows, ended ones included: with rows numbered
            // 1 to 3, the new row gets 4.
            note.Sequence = notes.Count == 0 ? 1 : notes.Max(n => n.Sequence) + 1;
            note.NotesHTML = html;
            note.IsCurrentHistoryRow = true;
            if (replaced != null)
            {
                // The replaced row ends on the same date the new one starts, so ActiveOn gives
                // that day to the new row.
                replaced.InactiveDate = activeDate;
                replaced.IsCurrentHistoryRow = false;
            }
            return note;
        }
    }
}
