/*
 * Converts note-type enum values to and from the display names written inside marker fields.
 * GetNameForNoteType and GetTagFromString are inverses for the eight named values.
 * GetNoteTypeStringList gives a name for each enum value, and the tag section service uses that
 * list to build the marker strings it blanks or strips.
 */
using cyviRix.FrameworkBO.Interfaces.USCDI;
using System;
using System.Collections.Generic;
using System.Linq;

namespace cyviRix.FrameworkBO.USCDI
{
    public class USCDI_NoteTypeService : IUSCDI_NoteTypeService
    {
        private const string ConsultationNote = "Consultation Note";
        private const string DischargeSummaryNote = "Discharge Summary Note";
        private const string HistoryAndPhysical = "History and Physical";
        private const string ProcedureNote = "Procedure Note";
        private const string ProgressNote = "Progress Note";
        private const string ImagingNarrative = "Imaging Narrative";
        private const string LaboratoryReportNarrative = "Laboratory Report Narrative";
        private const string PathologyReportNarrative = "Pathology Report Narrative";

        /// <summary>
        /// An enum value with no case here returns an empty string, and GetNoteTypeStringList still
        /// includes it.
        /// </summary>
        public string GetNameForNoteType(USCDI_NoteType noteType)
        {
            switch (noteType)
            {
                case USCDI_NoteType.ConsultationNote:
                    return ConsultationNote;
                case USCDI_NoteType.DischargeSummaryNote:
                    return DischargeSummaryNote;
                case USCDI_NoteType.HistoryAndPhysical:
                    return HistoryAndPhysical;
                case USCDI_NoteType.ProcedureNote:
                    return ProcedureNote;
                case USCDI_NoteType.ProgressNote:
                    return ProgressNote;
                case USCDI_NoteType.ImagingNarrative:
                    return ImagingNarrative;
                case USCDI_NoteType.LaboratoryReportNarrative:
                    return LaboratoryReportNarrative;
                case USCDI_NoteType.PathologyReportNarrative:
                    return PathologyReportNarrative;
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Matching is exact and case-sensitive, so "progress note" gives null. A null tag also
        /// falls to default and gives null, which lets callers filter out non-note-type fields.
        /// </summary>
        public USCDI_NoteType? GetTagFromString(string tag)
        {
            switch (tag)
            {
                case ConsultationNote:
                    return USCDI_NoteType.ConsultationNote;
                case DischargeSummaryNote:
                    return USCDI_NoteType.DischargeSummaryNote;
                case HistoryAndPhysical:
                    return USCDI_NoteType.HistoryAndPhysical;
                case ProcedureNote:
                    return USCDI_NoteType.ProcedureNote;
                case ProgressNote:
                    return USCDI_NoteType.ProgressNote;
                case ImagingNarrative:
                    return USCDI_NoteType.ImagingNarrative;
                case LaboratoryReportNarrative:
                    return USCDI_NoteType.LaboratoryReportNarrative;
                case PathologyReportNarrative:
                    return USCDI_NoteType.PathologyReportNarrative;
                default:
                    return null;
            }
        }

        public List<string> GetNoteTypeStringList()
        {
            // Names follow the order that Enum.GetValues returns the values in.
            return Enum.GetValues(typeof(USCDI_NoteType)).Cast<USCDI_NoteType>().Select(GetNameForNoteType).ToList();
        }
    }
}
