/*
 * Declares conversions between USCDI_NoteType values and strings. GetTagFromString returns a
 * nullable value, so a string it cannot match can yield null.
 */
using System.Collections.Generic;
using cyviRix.FrameworkBO.USCDI;

namespace cyviRix.FrameworkBO.Interfaces.USCDI
{
    public interface IUSCDI_NoteTypeService
    {
        string GetNameForNoteType(cyviRix.FrameworkBO.USCDI.USCDI_NoteType noteType);

        USCDI_NoteType? GetTagFromString(string tag);

        List<string> GetNoteTypeStringList();
    }
}
