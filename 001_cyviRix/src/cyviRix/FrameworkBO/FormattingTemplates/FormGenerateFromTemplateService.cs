/*
 * Produces RTF documents from formatting templates for a visit and files each one as an attachment
 * tied to the patient and the visit. The public entry turns the template uids into template
 * models. For each model it builds a fresh server text control and fills it through a
 * TemplateInterpreter, where the body is interpreted and, when the template names one, a header
 * too. It then creates a new attachment group link and an attachment holding the saved RTF.
 * Everything is created in the supplied ObjectContext, which this code never saves. An audit entry
 * is written only for templates flagged as requiring one.
 */
using System;
using System.Collections.Generic;
using System.Text;
using AppService.Frameworks.Validation;
using Neo.Core;
using cyviRix.Prm.BusinessObject;
using static cyviRix.Prm.BusinessObject.ViewFindFormattingModelCDA;
using FrameworkBO.FormattingTemplates;
using TXTextControl;
using cyviRix.Framework.Audit;
using cyviRix.Framework.Util;

namespace cyviRix.FrameworkBO.FormattingTemplates
{
    public class FormGenerateFromTemplateService : IFormGenerateFromTemplateService
    {
        /// <summary>
        /// Loads template models for the given uids and hands them to the per-template loop; the
        /// result is always Success, whatever happens for each template.
        /// </summary>
        public CommandResult GenerateRxConsentFromVisit(ObjectContext objectContext, IList<Guid> templateUids, Guid visitUid, Guid attachmentTypeUid, Guid receipientProviderUid, Guid patientUid)
        {
            List<FormattingModelCDA> templates = FormattingModelCDA.CreateFromFormattingTemplateUids(objectContext, templateUids);
            return GenerateMedicationConsent(objectContext, templates,visitUid,attachmentTypeUid,receipientProviderUid,patientUid);
        }

        private CommandResult GenerateMedicationConsent(ObjectContext objectContext, IList<FormattingModelCDA> templates,Guid visitUid,Guid attachmentTypeUid, Guid receipientProviderUid, Guid patientUid)
        {
            foreach(FormattingModelCDA formmat in templates)
            { 
                // Each template gets its own interpreter and its own text control, and the using
                // block disposes the control once the attachment for that template has been built.
                TemplateInterpreter templateInterpreter = new TemplateInterpreter();
                using (PrmServerTextControl textControl = new PrmServerTextControl())
                {
                    // Create is called before any property is set or any content is written into
                    // the control.
                    textControl.Create();
                    textControl.IsSpellCheckingEnabled = true;
                    textControl.PageMargins.Bottom = 79.03;
                    textControl.PageMargins.Left = 79.03;
                    textControl.PageMargins.Right = 79.03;
                    textControl.PageMargins.Top = 79.03;
                    string name;
                    // Fills the control from the template and returns, through name, the display
                    // name used for both the attachment group and the file name.
                    GenerateMedicationConsent(formmat.Uid, receipientProviderUid, visitUid, textControl, objectContext, templateInterpreter, out name);

                    RelAttachmentGroup relAttachmentGroup = objectContext.CreateObject<RelAttachmentGroup>();
                    AttachmentGroup attachmentGroup;

                    // A freshly created link is checked for an empty group uid. When it is empty,
                    // a new AttachmentGroup is created and its uid copied onto the link; otherwise
                    // the group already reachable through the link is reused.
                    if (relAttachmentGroup.AttachmentGroupUid == Guid.Empty)
                    {
                        attachmentGroup = objectContext.CreateObject<AttachmentGroup>();
                        relAttachmentGroup.AttachmentGroupUid = attachmentGroup.AttachmentGroupUid;
                    }
                    else
                    {
                        attachmentGroup = relAttachmentGroup.AttachmentGroup;
                    }
                    relAttachmentGroup.PersonUid = patientUid;
                    relAttachmentGroup.VisitUid = visitUid;
                    attachmentGroup.AttachmentTypeUid = attachmentTypeUid;
                    attachmentGroup.Name = name;
                    // The attachment is built inside the using block so the control still holds
                    // the generated content when it is saved to RTF.
                    CreateAttachment(textControl,attachmentGroup, attachmentTypeUid, name, formmat.Uid);
                }
            }

            return CommandResult.Success();
        }

        /// <summary>
        /// Creates the attachment in the group's own context and sets its display order to the
        /// group's current attachment count. When a control is given, it saves the content as RTF
        /// text and stores it as ASCII bytes, so any non-ASCII character becomes '?'. A name of
        /// "Consent" becomes the file name "Consent.rtf", after the helper replaces characters it
        /// treats as invalid in file names. With a null control, only the group, order, date and
        /// type are set.
        /// </summary>
        private Attachment CreateAttachment(ITextControl textControl,AttachmentGroup attachmentGroup, Guid attachmentTypeUid, string name, Guid templateUid)
        {
            Attachment attachment = ((GeneralObject)attachmentGroup).Context.CreateObject<Attachment>();
            attachment.AttachmentGroupUid = attachmentGroup.AttachmentGroupUid;
            attachment.DisplayOrder = attachmentGroup.AttachmentAttachmentGroup.Count;
            attachment.FileDate = DateTime.Now;
            attachment.AttachmentTypeUid = attachmentTypeUid;
            if (textControl != null)
            {
                string str;
                textControl.Save(out str, StringStreamType.RichTextFormat);
                attachment.AttachmentData = Encoding.ASCII.GetBytes(str);
                attachment.FileName = FileNameHelper.ReplaceInvalidCharactersInFileName(string.Format("{0}.{1}", (object)name, (object)"rtf"));
                attachment.AttachmentContentType = "rtf";
                attachment.FormattingTemplateUid = templateUid;
            }
            return attachment;
        }

        /// <summary>
        /// Loads only the template skeleton. If the template is missing, it returns false with a
        /// null name and leaves the control untouched. Otherwise it fills the control in editable
        /// mode and, when RequireAudit is set, writes a "printrpt" audit entry naming the template.
        /// </summary>
        private bool GenerateMedicationConsent(Guid formattingTemplateUid, Guid receipientProviderUid, Guid objectUid, ITextControl pageTextControl, ObjectContext objectContext, TemplateInterpreter interpreter, out string name)
        {
            ListFormattingTemplate formattingTemplate = objectContext.GetObjectFromTable<ListFormattingTemplate>((object)formattingTemplateUid, ObjectContext.LoadRules.Skeleton);
            if (formattingTemplate == null)
            {
                name = (string)null;
                return false;
            }
            this.GenerateFormattingTemplateIntoTextControl(formattingTemplate, receipientProviderUid, objectUid, objectContext, pageTextControl, interpreter, false, out name);
            if (formattingTemplate.RequireAudit)
            {
                string text = "Document Generated: " + formattingTemplate.Name;
                Auditing.WriteAudit(text, "printrpt", Guid.Empty);
            }
            return true;
        }

        /// <summary>
        /// The name starts as the template name and gains the visit date when uid resolves to a
        /// Visit. With a header template, the body is interpreted first and the header after it;
        /// without one, only the body is interpreted. The method always returns true.
        /// </summary>
        private bool GenerateFormattingTemplateIntoTextControl(ListFormattingTemplate formattingTemplate, Guid receipientProviderUid, Guid uid, ObjectContext objectContext, ITextControl textControl, TemplateInterpreter interpreter, bool readOnly, out string name)
        {
            name = formattingTemplate.Name;
            formattingTemplate.ParseTemplateParameters();
            ListCustomNotePrint.CustomNoteParameters customNoteParameters = new ListCustomNotePrint.CustomNoteParameters();
            // Header settings are filled only when the template names a header template, so
            // headerTemplate stays empty otherwise and later selects the body-only branch.
            if (formattingTemplate.HeaderTemplateUid != Guid.Empty)
            {
                customNoteParameters.excludeLogo = true;
                customNoteParameters.CustomNoteName = formattingTemplate.Name;
                customNoteParameters.headerTemplate = formattingTemplate.HeaderTemplateUid;
                customNoteParameters.pageNumberLocation = formattingTemplate.PageNumberLocation;
                customNoteParameters.pageNumberStyle = formattingTemplate.PageNumberStyle;
                customNoteParameters.excludeLogo = formattingTemplate.SuppressLogo;
                customNoteParameters.ProviderUid = receipientProviderUid;
            }
            Guid objectUid = uid;
            Visit objectFromTable = objectContext.GetObjectFromTable<Visit>((object)uid, ObjectContext.LoadRules.Skeleton);
            if (objectFromTable != null)
            {
                if (formattingTemplate.HeaderTemplateUid != Guid.Empty)
                {
                    customNoteParameters.visitTemplate = formattingTemplate.FormattingTemplateUid;
                    customNoteParameters.onlyVisitUid = uid;
                }
                // For a visit, the name becomes the template name, a space and the visit's short
                // date string, for example "Consent" followed by " " and the date.
                string str1 = name;
                string format = " {0}";
                NeoDate visitDate = objectFromTable.VisitDate;
                string shortDateString = visitDate.ToShortDateString();
                string str2 = string.Format(format, (object)shortDateString);
                name = str1 + str2;
            }
            if (customNoteParameters.headerTemplate != Guid.Empty)
            {
                // The body is interpreted before the header, so the header is applied to a
                // document that already has its content.
                interpreter.Interpret(formattingTemplate, uid, textControl, receipientProviderUid, string.Empty);
                // If the header template cannot be loaded, the document keeps the body alone and
                // no error is raised.
                ListFormattingTemplate objectFromTable1 = objectContext.GetObjectFromTable<ListFormattingTemplate>((object)customNoteParameters.headerTemplate, ObjectContext.LoadRules.Skeleton);
                if (objectFromTable1 != null)
                {
                    // A Patient-rooted header is resolved through the visit's patient uid, so it
                    // is skipped when uid was not a visit. A Visit-rooted header uses the uid that
                    // was passed in directly.
                    if (objectFromTable1.RootObjectType == "Patient")
                    {
                        if (objectFromTable != null)
                            interpreter.InterpretHeader(objectFromTable1, objectFromTable.PatientUid, textControl, customNoteParameters.pageNumberLocation, customNoteParameters.pageNumberStyle, customNoteParameters.excludeLogo, (ObjectContext)null, (Section)null);
                    }
                    else if (objectFromTable1.RootObjectType == "Visit")
                        interpreter.InterpretHeader(objectFromTable1, objectUid, textControl, customNoteParameters.pageNumberLocation, customNoteParameters.pageNumberStyle, customNoteParameters.excludeLogo, (ObjectContext)null, (Section)null);
                }
            }
            else
                interpreter.Interpret(formattingTemplate, uid, textControl, receipientProviderUid, string.Empty);
            // The only caller shown passes readOnly as false, so every text field in the generated
            // document is left editable.
            if (!readOnly)
            {
                foreach (TextField current in textControl.TextFields)
                {
                    current.Editable = true;
                }
            }
            return true;
        }

    }
}
