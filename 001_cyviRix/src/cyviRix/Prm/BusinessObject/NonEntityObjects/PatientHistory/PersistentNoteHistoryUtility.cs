using System;
using System.Linq;
using Neo.Core;
using static cyviRix.Prm.BusinessObject.NonEntityObjects.StringConverts;

namespace cyviRix.Prm.BusinessObject.NonEntityObjects.PatientHistory
{
    /// <summary>
    /// Writes a patient's persistent notes (a problem's story, the text kept with a diagnosis) as history rows: one
    /// group per note, tied to its problem by PPDHGroupingUid. A note changed on a later date gets the row that stands
    /// from that date (see <see cref="HistoryRows"/>); on the same date its row is changed in place.
    /// </summary>
    public class PersistentNoteHistoryUtility
    {
        protected readonly Guid patientUid;
        protected readonly NeoDate asOfDate;
        protected readonly ObjectContext objectContext;

        public PersistentNoteHistoryUtility(Guid patientUid, NeoDate asOfDate, ObjectContext objectContext)
        {
            this.patientUid = patientUid;
            this.asOfDate = NeoDate.IsNullOrEmpty(asOfDate) ? NeoDate.Today : asOfDate;
            this.objectContext = objectContext;
        }

        /// <summary>A new note of its own group, current and standing from the date.</summary>
        public PatientPersistentNoteHistory CreatePatientPersistentNoteHistory()
        {
            PatientPersistentNoteHistory note = new PatientPersistentNoteHistoryFactory(objectContext).CreateObject();
            note.GroupingUid = Guid.NewGuid();
            note.ActiveDate = asOfDate.Value;
            note.IsCurrentHistoryRow = true;
            note.Sequence = 1;
            return note;
        }

        /// <summary>
        /// A new note of the given kind for a problem (<paramref name="ppdhGroupingUid"/>), in the note group given or
        /// a new one; plain text is kept as HTML.
        /// </summary>
        public PatientPersistentNoteHistory AddPersistentNote(PatientPersistentNoteHistoryBase.DataTypeIds dataTypeId, Guid ppdhGroupingUid, Guid pphGroupingUid, string text,
            StringFormatType format = StringFormatType.HTML)
        {
            PatientPersistentNoteHistory note = CreatePatientPersistentNoteHistory();
            if (pphGroupingUid != Guid.Empty)
            {
                note.GroupingUid = pphGroupingUid;
            }
            note.DataTypeId = ((int)dataTypeId).ToString();
            note.PPDHGroupingUid = ppdhGroupingUid;
            note.NotesHTML = format == StringFormatType.RawValue ? StringConverts.ConvertTextToHtml(text) : text;
            return note;
        }

        /// <summary>The note's new text, in place on the note's own date, else in the row that stands from this date.</summary>
        public PatientPersistentNoteHistory UpdateNotesHTML(PatientPersistentNoteHistory note, string html)
        {
            var group = new PatientPersistentNoteHistoryFactory(objectContext).Find("GroupingUid = {0}", note.GroupingUid).ToList();
            PatientPersistentNoteHistory row = note.ActiveDate.Date == asOfDate.Value.Date && ReferenceEquals(HistoryRows.Latest(group), note)
                ? note
                : HistoryRows.NewVersion(note, group, asOfDate, () => new PatientPersistentNoteHistoryFactory(objectContext).CreateObject());
            row.NotesHTML = html;
            return row;
        }
    }

    /// <summary>The kinds of persistent note the decision-support tiles write.</summary>
    public static class StringConverter
    {
        /// <summary>The text kept with a diagnosis: the note of its problem.</summary>
        public const PatientPersistentNoteHistoryBase.DataTypeIds DiagnosisType = PatientPersistentNoteHistoryBase.DataTypeIds.NoteVerb;
    }
}
