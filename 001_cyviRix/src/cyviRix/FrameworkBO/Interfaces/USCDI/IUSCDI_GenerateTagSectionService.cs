/*
 * Declares operations on USCDI_NoteType tags in formatting templates. They find which tags a
 * template contains, produce a visit's text per note type, and read, match or remove tags inside a
 * text control.
 */
using FrameworkBO.FormattingTemplates;
using static FrameworkBO.FormattingTemplates.TemplateInterpreter;
using cyviRix.Framework.Reporting;
using cyviRix.FrameworkBO.Repositories.FormattingTemplate;
using cyviRix.FrameworkBO.USCDI;
using System;
using System.Collections.Generic;
using TXTextControl;
namespace cyviRix.FrameworkBO.Interfaces.USCDI
{
    public interface IUSCDI_GenerateTagSectionService
    {
        /// <summary>
        /// List form of the single-template overload below; it returns the tag lists in a
        /// dictionary keyed by Guid.
        /// </summary>
        Dictionary<Guid, List<USCDI_NoteType>> GetContainedTags(Neo.Core.ObjectContext oc, List<Guid> formattingTemplateUidList);
        List<USCDI_NoteType> GetContainedTags(Neo.Core.ObjectContext oc, Guid formattingTemplateUid);
        /// <summary>
        /// Takes one template, one visit, TemplateParameters and the wanted note types, and returns
        /// a string for each note type.
        /// </summary>
        Dictionary<USCDI_NoteType, string> GetVisitSections(Neo.Core.ObjectContext oc, Guid formattingTemplateUid, Guid visitUid, TemplateParameters parms, List<USCDI_NoteType> sectionsToReturn);
        string GetTagSectionText(global::FrameworkBO.FormattingTemplates.ITextControl textControl, USCDI_NoteType type, bool showTags = false);
        TextField GetTagWithoutPair(global::FrameworkBO.FormattingTemplates.ITextControl textControl);
        string GetTextInTag(global::FrameworkBO.FormattingTemplates.ITextControl textControl, TextField textField);
        void RemoveTags(global::FrameworkBO.FormattingTemplates.ITextControl textControl);
    }
}
