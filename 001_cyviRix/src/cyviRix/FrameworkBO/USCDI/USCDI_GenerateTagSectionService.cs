/*
 * Finds note-type section markers in formatting templates whose root object type is "visit", and
 * pulls out the text they enclose. A marker is a text field whose text is fieldTagBefore, then a
 * note-type name, then fieldTagAfter. Fields with the same marker text are sorted by position and
 * paired two at a time, and the text between the two fields of a pair is one section.
 * GetContainedTags loads the stored RTF to list which note types a template marks.
 * GetVisitSections first fills a text control by interpreting the template against a visit, then
 * calls GetTagSectionText for each requested type. The injected note type service supplies the
 * names used to build, read and strip marker text.
 */
using FrameworkBO.FormattingTemplates;
using cyviRix.FrameworkBO.Interfaces.USCDI;
using cyviRix.Prm.BusinessObject;
using Neo.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TXTextControl;

namespace cyviRix.FrameworkBO.USCDI
{
    public class USCDI_GenerateTagSectionService : IUSCDI_GenerateTagSectionService
    {
        private const string fieldTagBefore = USCDI_TagUtility.fieldTagBefore;
        private const string fieldTagAfter = USCDI_TagUtility.fieldTagAfter;

        private IUSCDI_NoteTypeService _uscdiNoteTypeService;
        public USCDI_GenerateTagSectionService(IUSCDI_NoteTypeService uscdiNoteTypeService) 
        {
            _uscdiNoteTypeService = uscdiNoteTypeService;
        }

        /// <summary>
        /// Adds one entry per distinct uid. Distinct is needed because Dictionary.Add throws on a
        /// repeated key. A template that is missing or not visit-rooted maps to an empty list.
        /// </summary>
        public Dictionary<Guid, List<USCDI_NoteType>> GetContainedTags(ObjectContext oc, List<Guid> formattingTemplateUidList)
        {
            Dictionary<Guid, List<USCDI_NoteType>> tagDictionary = new Dictionary<Guid, List<USCDI_NoteType>>();
            formattingTemplateUidList.Distinct().ToList().ForEach(uid =>
            {
                var tagsInTemplate = GetContainedTags(oc, uid);
                tagDictionary.Add(uid, tagsInTemplate);
            });
            return tagDictionary;
        }

        public List<USCDI_NoteType> GetContainedTags(ObjectContext oc, Guid formattingTemplateUid)
        {
            List<USCDI_NoteType> containedTags = new List<USCDI_NoteType>();

            // Hack: the server doesn't actually know what templates are for visits or not, so this check is 
            //       put here.  Otherwise, the methods called below will timeout trying to parse
            //       an environment_doc_template.
            ListFormattingTemplate template = new ListFormattingTemplateFactory(oc).FindObject(formattingTemplateUid);
            // The check ignores case, so "Visit" passes. Any other root type returns the empty
            // list before the template is loaded.
            if(template == null || template.RootObjectType.ToLower() != "visit")
            {
                return containedTags;
            }

            using(PrmServerTextControl tx = new PrmServerTextControl())
            {
                tx.Create();
                tx.Load(template.Template, StringStreamType.RichTextFormat);

                var tags =tx.TextFields.Cast<TextField>().Where(IsTagField).ToList();
                // Field text that names no known note type yields null and is dropped. Distinct
                // merges the opening and closing fields of a pair, and any repeated sections, into
                // one entry.
                return tags.Select(GetTagFromField).Where(x=>x.HasValue).Cast<USCDI_NoteType>().Distinct().ToList();
            }
        }


        /// <summary>
        /// Returns an empty dictionary when the template is missing or not visit-rooted. Otherwise
        /// each requested type gets an entry, which is an empty string when no complete pair
        /// exists. A type requested twice overwrites its entry through the indexer instead of
        /// throwing.
        /// </summary>
        public Dictionary<USCDI_NoteType, string> GetVisitSections(ObjectContext oc, Guid formattingTemplateUid, Guid visitUid, TemplateInterpreter.TemplateParameters parms, List<USCDI_NoteType> sectionsToReturn)
        {
            Dictionary<USCDI_NoteType, string> returnDictionary = new Dictionary<USCDI_NoteType, string>();

            ListFormattingTemplate template = new ListFormattingTemplateFactory(oc).FindObject(formattingTemplateUid);
            if(template == null || template.RootObjectType.ToLower() != "visit")
            {
                return returnDictionary;
            }

            TemplateInterpreter tr = new TemplateInterpreter(parms);
            using (PrmServerTextControl textControl = new PrmServerTextControl())
            {
                textControl.Create();

                // The sections are read inside the using block because the interpreted output
                // lives only in this control.
                tr.Interpret(template, visitUid, textControl, false, false);

                sectionsToReturn.ForEach(type =>
                {
                    returnDictionary[type] = GetTagSectionText(textControl, type);
                });
            }

            return returnDictionary;
        }

        /// <summary>
        /// Builds the marker, so ConsultationNote becomes "[#[Consultation Note]#]", and takes the
        /// fields with exactly that text sorted by Start. Grouping by index / 2 puts fields 0 and 1
        /// in group 0 and fields 2 and 3 in group 1. A fifth field would form a one-item group,
        /// which is skipped. Sections are joined with "\n".
        /// </summary>
        public string GetTagSectionText(ITextControl textControl, USCDI_NoteType type, bool showTags = false)
        {
            string tagText = fieldTagBefore + _uscdiNoteTypeService.GetNameForNoteType(type) + fieldTagAfter;

            var tagsInTemplate = textControl.TextFields.Cast<TextField>().Where(x => x.Text.Equals(tagText)).ToList();
            var groupedTags = tagsInTemplate.OrderBy(x => x.Start).Select((value, index) => new
                { value, index })
                .GroupBy(g => g.index / 2, i => i.value)
                .ToList();

            string result = string.Empty;
            groupedTags.ForEach(x =>
            {
                var tags = x.ToList();

                if (tags.Count != 2) return;

                if (result != string.Empty)
                {
                    result += "\n" + GetTextBetweenFields(textControl, tags[0], tags[1]);
                    return;
                }

                result = GetTextBetweenFields(textControl, tags[0], tags[1]);
            });

            // By default, every known marker string is stripped from the extracted text, including
            // markers of other types nested inside.
            if (!showTags)
            {
                result = RemoveTagsFromText(result);
            }

            return result;
        }

        /// <summary>
        /// Returns a marker field whose exact text occurs an odd number of times, which is an
        /// opening field without a closing one, or null when all markers are balanced. Groups keep
        /// TextFields order, not Start order. With three "[#[Progress Note]#]" fields, the third in
        /// the collection is returned.
        /// </summary>
        public TextField GetTagWithoutPair(ITextControl textControl)
        {
            var tagFields = textControl.TextFields.Cast<TextField>().Where(textControlTextField => textControlTextField.Text.StartsWith(fieldTagBefore)).ToList();
            var groupedTags = tagFields.GroupBy(x => x.Text);
            return groupedTags.Where(groupedFields => groupedFields.Count() % 2 != 0).Select(groupedFields => groupedFields.Last()).FirstOrDefault();
        }

        /// <summary>
        /// Returns null when the field is not a marker or has no pair. Marker text inside the
        /// result is not stripped.
        /// </summary>
        public string GetTextInTag(ITextControl textControl, TextField textField)
        {
            if (!textField.Text.StartsWith(fieldTagBefore))
            {
                return null;
            }

            var pairedTag = FindMatchingTag(textControl, textField);
            if (pairedTag == null)
            {
                return null;
            }

            return GetTextBetweenFields(textControl, textField, pairedTag);
        }

        /// <summary>
        /// Sets the text of each field that exactly matches a known marker to empty. The fields
        /// themselves stay in the control.
        /// </summary>
        public void RemoveTags(ITextControl textControl)
        {
            List<string> typeTags = _uscdiNoteTypeService.GetNoteTypeStringList().Select(x => fieldTagBefore + x + fieldTagAfter).ToList();

            var tagFields = textControl.TextFields.Cast<TextField>().ToList();
            tagFields.ForEach(textField =>
            {
                if (typeTags.Contains(textField.Text))
                {
                    textField.Text = "";
                }
            });
        }

        /// <summary>
        /// Uses the same Start-sorted, two-at-a-time pairing as GetTagSectionText. With markers at
        /// 10, 50 and 90, the field at 50 pairs with 10, and the field at 90 sits alone, so it gets
        /// null.
        /// </summary>
        private TextField FindMatchingTag(ITextControl textControl, TextField textField)
        {
            if(!textField.Text.StartsWith(fieldTagBefore))
            {
                return null;
            }

            var tagsInTemplate = textControl.TextFields.Cast<TextField>().Where(x => x.Text.Equals(textField.Text)).ToList();
            var groupedTags = tagsInTemplate.OrderBy(x => x.Start).Select((value, index) => new
                { value, index })
                .GroupBy(g => g.index / 2, i => i.value)
                .ToList();

            // Currently pairs can be seen as matching if there are two of the same tag, so we need to check to make sure... 
            var requestedTags = groupedTags.FirstOrDefault(x => x.FirstOrDefault(xx => xx.Start == textField.Start) != null);
            if (requestedTags != null && requestedTags.Count() == 2)
            {
                return requestedTags.FirstOrDefault(x => x.Start != textField.Start);
            }

            return null;
        }

        private string GetTextBetweenFields(ITextControl textControl, TextField field1, TextField field2)
        {
            // Argument order does not matter: the span runs from the end of the earlier field to
            // the start of the later one, minus 1 on both ends. For field1 Start 11 Length 5 and
            // field2 Start 40, startIndex is 15 and endIndex is 39, so 24 characters are selected.
            int startIndex = (field1.Start < field2.Start ? field1.Start + field1.Length : field2.Start + field2.Length) - 1;
            int endIndex = (field1.Start > field2.Start ? field1.Start : field2.Start) - 1;
            // This changes the control's current selection as a side effect.
            textControl.Select(startIndex, endIndex - startIndex);
            return textControl.Selection.Text;
        }

        private string RemoveTagsFromText(string text)
        {
            List<string> typeTags = _uscdiNoteTypeService.GetNoteTypeStringList().Select(x => fieldTagBefore + x + fieldTagAfter).ToList();
            
            StringBuilder sb = new StringBuilder(text);
            // Removes every occurrence of every known marker, whether or not it is paired.
            typeTags.ForEach(x => sb.Replace(x, ""));
            return sb.ToString();
        }

        private bool IsTagField(TextField textField)
        {
            // The text after the delimiter is not checked here; GetTagFromField later filters out
            // unknown names.
            return textField.Text.StartsWith(fieldTagBefore);
        }

        private USCDI_NoteType? GetTagFromField(TextField textField)
        {
            // Removes both delimiters wherever they occur, so "[#[Procedure Note]#]" becomes
            // "Procedure Note", which maps to ProcedureNote.
            string tagName = textField.Text.Replace(fieldTagBefore, string.Empty).Replace(fieldTagAfter, string.Empty);
            return _uscdiNoteTypeService.GetTagFromString(tagName);
        }
    }
}
