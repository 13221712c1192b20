using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using cyviRix.FrameworkBO.FormattingTemplates;
using cyviRix.Prm.BusinessObject;
using cyviRix.Prm.BusinessObject.NonEntityObjects.GenericBusinessObject;
using FrameworkBO.Util.DataFormatters;
using Neo.Core;
using TXTextControl;

namespace FrameworkBO.FormattingTemplates
{
    /// <summary>
    /// The field steps of a template pass: child templates, content source calls, derived (statement and table row)
    /// data, the clean-up of fields no data reached, and page numbering.
    /// </summary>
    public partial class TemplateInterpreter
    {
        private static readonly Regex dralanoTag = new Regex("_x003C_(_x002F_)?(newline|tab|bold|italic|underline|strikethru|pre)(_x002F_)?_x003E_", RegexOptions.IgnoreCase);
        private Guid derivedGenerationUid = Guid.Empty;
        private XElement derivedStatement;

        /// <summary>
        /// Blanks the fields whose text is still the template's placeholder for them (the field name, alone or in
        /// brackets), in the body and in the given headers and footers; with removeTagsFields the data fields are then
        /// turned into plain text. Child-template, interactive ("[{[") and checkbox fields stay fields.
        /// </summary>
        private void BlankOutEmptyFields(ITextControl textControl, HeaderFooterCollection headersAndFooters, bool removeTagsFields)
        {
            var fieldSets = new List<TextFieldCollection> { textControl.TextFields };
            if (headersAndFooters != null)
            {
                fieldSets.AddRange(headersAndFooters.Select(h => h.TextFields));
            }
            foreach (TextFieldCollection fields in fieldSets)
            {
                foreach (TextField field in fields.ToList())
                {
                    if (string.IsNullOrEmpty(field.Name) || field.Name.StartsWith("[|[") || field.Name.StartsWith("[{[") || field.Name.StartsWith("Checkbox"))
                    {
                        continue;
                    }
                    TXTextControlUtil.FieldInfo fieldInfo = new TXTextControlUtil.FieldInfo(field);
                    string shown = (field.Text ?? string.Empty).Trim().Trim('«', '»', '[', ']', '<', '>', '{', '}').Trim();
                    if (shown == fieldInfo.Name || shown == field.Name || (fieldInfo.ContentProvider != null && shown == fieldInfo.ContentProvider + "." + fieldInfo.Name))
                    {
                        field.Text = string.Empty;
                    }
                    if (removeTagsFields && !string.IsNullOrEmpty(fieldInfo.ContentProvider))
                    {
                        fields.Remove(field, true);
                    }
                }
            }
        }

        /// <summary>
        /// Removes the blank lines fields left behind: runs of more than one empty line become one, and trailing blank
        /// lines and spaces at the end of the body and of each header and footer go.
        /// </summary>
        private void RemoveWhitespace(ITextControl textControl, HeaderFooterCollection headersAndFooters)
        {
            RemoveWhitespace(textControl.Text, (start, length) => { textControl.Select(start, length); textControl.Selection.Text = string.Empty; });
            if (headersAndFooters != null)
            {
                foreach (HeaderFooter headerFooter in headersAndFooters)
                {
                    RemoveWhitespace(headerFooter.Text, (start, length) => { headerFooter.Selection = new Selection(start, length); headerFooter.Selection.Text = string.Empty; });
                }
            }
        }

        private static void RemoveWhitespace(string text, Action<int, int> remove)
        {
            if (string.IsNullOrEmpty(text))
            {
                return;
            }
            int end = text.Length;
            while (end > 0 && char.IsWhiteSpace(text[end - 1]))
            {
                end--;
            }
            if (end < text.Length)
            {
                remove(end, text.Length - end);
            }
            // Later runs first, so the earlier positions stay valid.
            foreach (Match run in Regex.Matches(text.Substring(0, end), @"\n[ \t\r]*\n([ \t\r]*\n)+").Cast<Match>().Reverse())
            {
                remove(run.Index + 1, run.Length - 2);
            }
        }

        /// <summary>
        /// Template parameters read as a document (a header or footer template's own parameters).
        /// </summary>
        private void SetupTemplateParameters(XDocument parms, ITextControl textControl)
        {
            if (parms?.Root != null)
            {
                SetupTemplateParameters(parms.Root, textControl);
            }
        }

        /// <summary>
        /// Page numbering in the header or footer that carries it starts again at 1.
        /// </summary>
        private void ResetPageNumbers(ITextControl textControl, HeaderFooter headerOrFooter)
        {
            if (headerOrFooter == null)
            {
                return;
            }
            foreach (PageNumberField pageNumberField in headerOrFooter.PageNumberFields)
            {
                pageNumberField.StartNumber = 1;
            }
        }

        /// <summary>
        /// Adds the footer; when the page number goes at the bottom, writes the style's text around its "xxx"
        /// placeholder with a page number field in its place, aligned as the location names (…Center, …Right).
        /// </summary>
        private HeaderFooter AddFooter(HeaderFooterCollection headersAndFooters, string location, string style)
        {
            headersAndFooters.Add(HeaderFooterType.Footer);
            HeaderFooter footer = headersAndFooters.GetItem(HeaderFooterType.Footer);
            if (location.StartsWith("Bottom"))
            {
                int placeholder = style.IndexOf("xxx");
                footer.Selection = new Selection(0, 0);
                footer.Selection.Text = style.Substring(0, placeholder);
                footer.PageNumberFields.Add(new PageNumberField(1, NumberFormat.ArabicNumbers));
                footer.Selection = new Selection(footer.Selection.Text.Length, 1);
                footer.Selection.Text = style.Substring(placeholder + 3);
                footer.Selection = new Selection(0, footer.Selection.Text.Length);
                if (location.EndsWith("Center"))
                {
                    footer.Selection.ParagraphFormat.Alignment = HorizontalAlignment.Center;
                }
                else if (location.EndsWith("Right"))
                {
                    footer.Selection.ParagraphFormat.Alignment = HorizontalAlignment.Right;
                }
            }
            return footer;
        }

        /// <summary>
        /// Replaces a child-template marker field ("[|[Name]|]") by the named template's text, which brings the child's
        /// fields into the document; an unknown name leaves the marker empty.
        /// </summary>
        private void InsertTemplate(ITextControl textControl, TextField field, ListFormattingTemplate template, Guid uid)
        {
            string name = field.Text.Substring(3);
            int close = name.IndexOf("]|]");
            name = (close >= 0 ? name.Substring(0, close) : name).Trim();
            ListFormattingTemplate child = new ListFormattingTemplateFactory(template.Context).FindFirst("Name = {0}", name);
            int start = field.Start - 1;
            int length = field.Length;
            textControl.TextFields.Remove(field, false);
            textControl.Selection = new Selection(start, length);
            if (child == null || string.IsNullOrEmpty(child.Template))
            {
                textControl.Selection.Text = string.Empty;
                return;
            }
            textControl.Selection.Load(child.Template, StringStreamType.RichTextFormat);
        }

        /// <summary>
        /// The data of a " Derived " provider, as the provider's root element: the row a derived table is being built
        /// for, or else the statement of the batch this template pass belongs to (the next one on each pass).
        /// </summary>
        private string GetNextDerivedXML(string rootObjectType)
        {
            XElement data = currentDerivedXml;
            if (data == null && statementBatchDocument != null)
            {
                if (derivedGenerationUid != generationUid)
                {
                    derivedGenerationUid = generationUid;
                    derivedStatement = statementBatchDocument.Root.Elements("Statement").ElementAtOrDefault(nextStatement);
                    nextStatement++;
                }
                data = derivedStatement;
            }
            if (data == null)
            {
                return null;
            }
            return new XElement(string.IsNullOrEmpty(rootObjectType) ? "Default" : rootObjectType, data.Attributes(), data.Nodes()).ToString(SaveOptions.DisableFormatting);
        }

        /// <summary>
        /// Runs the provider's content source for the root object: it gets the template's fields of this provider, the
        /// embedded parameters and the passthru field parameters, and returns its XML.
        /// </summary>
        private string CallContentSource(ContentProvider contentProvider, Guid uid, string fieldParameters, IEnumerable<GenericBusinessObject> subObjects)
        {
            using (IContentSource contentSource = global::Framework.Activation.TypeResolver.CreateInstance<IContentSource>(contentProvider.ContentSourceAssemblyQualifiedName))
            {
                contentSource.RPNOptions = userRPNOptions;
                contentSource.TemplateParameters = tpParameters;
                contentSource.VisitAssessmentFormUid = VisitAssessmentFormUid;
                // A dynamic (client) generation works on the objects its context already holds.
                contentSource.UseContextObjects = uiParameters != null && uiParameters.UseContextObjects;
                ContentSourceBase sourceBase = contentSource as ContentSourceBase;
                if (sourceBase != null && restrictedPatientItems != null)
                {
                    sourceBase.RestrictedPatient = restrictedPatientItems;
                }
                string fieldsRequested = new XElement("Root", contentProvider.TemplateFields).ToString(SaveOptions.DisableFormatting);
                if (subObjects != null)
                {
                    contentSource.Load(localContext, fieldsRequested, uid, embeddedParms, fieldParameters, subObjects);
                }
                else
                {
                    contentSource.Load(localContext, fieldsRequested, uid, embeddedParms, fieldParameters);
                }
                if (contentSource.AnyItemsRestricted)
                {
                    anyItemsRestricted = true;
                }
                return contentSource.Save();
            }
        }

        /// <summary>
        /// Field text passes XmlConvert.EncodeName before it is parsed; this turns the product's own markup tags
        /// (newline, tab, bold, italic, underline, strikethru, pre) back into tags so they format the text.
        /// </summary>
        private static string UnEscapeDralanoXml(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }
            return dralanoTag.Replace(value, m => "<" + (m.Groups[1].Success ? "/" : "") + m.Groups[2].Value + (m.Groups[3].Success ? "/" : "") + ">");
        }

        /// <summary>
        /// Appends the template for one derived row to the fragment, its " Derived " providers reading that row.
        /// </summary>
        private void InsertTemplateUsingDerivedXml(ITextControl fragment, TextField field, Guid templateUid, XElement dataNode)
        {
            ListFormattingTemplate rowTemplate = new ListFormattingTemplateFactory(localContext).FindObject(templateUid);
            if (rowTemplate == null)
            {
                return;
            }
            XElement previous = currentDerivedXml;
            bool previousHeader = processingHeader;
            currentDerivedXml = dataNode;
            processingHeader = false;
            try
            {
                ProcessTemplate(rowTemplate, Guid.Empty, fragment);
            }
            finally
            {
                currentDerivedXml = previous;
                processingHeader = previousHeader;
            }
        }

        /// <summary>
        /// After rows were appended at newPagesFirstPos: when they added pages, the empty pages that left are removed.
        /// </summary>
        private void CleanupAfterTemplateInsert(ITextControl textControl, int originalPageCount, int newPagesFirstPos)
        {
            if (textControl.Pages > originalPageCount)
            {
                RemoveEmptyPages(textControl);
            }
            textControl.Select(Math.Max(0, newPagesFirstPos), 0);
        }

        /// <summary>
        /// The statement batch XML: the one the caller passes, or else what the statement batch content source writes
        /// for the batch.
        /// </summary>
        private string GetStatementXml(Guid uid, string statementXml, ObjectContext context)
        {
            if (!string.IsNullOrEmpty(statementXml))
            {
                return statementXml;
            }
            using (var contentSource = new StatementBatchContentSource())
            {
                contentSource.Load(context, null, uid, null, null);
                return contentSource.Save();
            }
        }
    }
}
