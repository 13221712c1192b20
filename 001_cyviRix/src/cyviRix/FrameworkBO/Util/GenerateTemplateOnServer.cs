/*
 * Renders formatting templates on the server with a text control and either stores the output as
 * attachments or returns it to the caller. CreateDocuments loops over every uid and template pair
 * and renders each pair into a fresh control. It files each result as a letter attachment with a
 * collection-letter print queue entry, working through the objectContext field it opens, which
 * Dispose later releases. The visit-text methods and SignDocument open their own short-lived
 * contexts instead and do not touch that field. SignDocument reloads a stored RTF or PDF
 * attachment, appends an approval line and a scaled signature image, and writes it back in its
 * original format.
 */
using System;
using System.IO;
using System.Text;
using System.Data;
using System.Collections.Generic;
using cyviRix.Prm.BusinessObject;
using cyviRix.Framework.NeoWrapper;
using Neo.Core;
using Neo.Core.Qualifiers;
using Neo.Framework;
using TXTextControl;
using FrameworkBO.FormattingTemplates;
using cyviRix.Framework.Interfaces;
using System.Drawing;

namespace cyviRix.FrameworkBO.Util
{
    public class GenerateTemplateOnServer : IDisposable
    {
        #region Fields

        /// <summary>
        /// Opened by CreateDocuments and used by the letter attachment helpers, which assume it is
        /// already open.
        /// </summary>
        private ObjectContext objectContext;
        /// <summary>
        /// Tells Dispose whether to dispose objectContext; CreateDocuments sets it to true in both
        /// of its branches.
        /// </summary>
        private bool OCBelongsToMe;
        /// <summary>
        /// Pixel size requested for the signature image; ResizeImage then scales it by 0.4, which
        /// gives 153 by 63.
        /// </summary>
        private const int DisplaySignatureInkWidth = 384;
        private const int DisplaySignatureInkHeight = 158;

        /// <summary>
        /// Name of the template being rendered, overwritten on every pass of the CreateDocuments
        /// loop.
        /// </summary>
        private string templateName = "";
        #endregion
        #region Constructors

        public GenerateTemplateOnServer() { }
        #endregion
        #region Methods

        /// <summary>
        /// Each uid goes both to the interpreter and into the letter as the account responsible
        /// party, so one document is made per uid and template pair; for example, 2 uids and 3
        /// templates give 6 attachments.
        /// </summary>
        public void CreateDocuments(List<Guid> uids,List<Guid> templateUids, IContext serverContext, IDBContext inDBContext)
        {
            // Without a server context the object context comes from the database context; with
            // one, it comes from the default object context factory.
            if (serverContext == null)
            {

                objectContext = inDBContext.GetObjectContext(this.GetType().ToString(), true, null);
                OCBelongsToMe = true;
            }
            else
            {
                objectContext = ObjectContextFactory.CreateDefaultObjectContext(serverContext, null);

                OCBelongsToMe = true;
            }

            ListFormattingTemplateFactory flf = new ListFormattingTemplateFactory(objectContext);

            foreach (Guid uid in uids)
            {
                foreach (Guid templateUid in templateUids)
                {
                    ListFormattingTemplate formattingtem = flf.FindObject(templateUid);
                    // A missing template stops the whole run, so the remaining pairs are left
                    // unprocessed while pairs already done stay saved, because each letter is
                    // saved as it is made.
                    if (formattingtem == null)
                        return;

                    templateName = formattingtem.Name;

                    TemplateInterpreter interpreter = new TemplateInterpreter();
                
                    using (PrmServerTextControl textControl = new PrmServerTextControl())
                    {
                        textControl.Create();
                        interpreter.Interpret(formattingtem, uid, textControl, false, objectContext);

                        // Must run inside the using block, because the RTF is read from the
                        // control before the control is disposed.
                        CreateLetterAttachment(textControl, templateName, uid);
                    }
                }
            
            }
        }

        /// <summary>
        /// Renders one visit through a template for the given user, with that user's
        /// restricted-chart rules applied, and returns it in the text control's internal Unicode
        /// binary format.
        /// </summary>
        public byte[] GenerateVisitText(IDBContext dbContext, 
            Guid userUid,
            Guid visitUid, 
            Guid patientUid,
            Guid templateUid,
            List<Guid> brokenGlassPatientUid,
            List<Guid> brokenGlassVisitUid,
            RPNOptions rpnOptions,
            TemplateInterpreter.UIParameters parameters)
        {
            using (ObjectContext objectContext = dbContext.GetObjectContext("GenerateVisitText", true, null))
            {
                using (PrmServerTextControl textControl = new PrmServerTextControl())
                {
                    textControl.Create();
                    ListFormattingTemplate formattingtem = objectContext.GetObjectFromTable<ListFormattingTemplate>(templateUid, ObjectContext.LoadRules.Expanded);
                    // An unknown templateUid falls back to the system default RPN template rather
                    // than failing.
                    if (formattingtem == null)
                        formattingtem = objectContext.GetObjectFromTable<ListFormattingTemplate>(SystemGuid.DefaultRPNTemplate, ObjectContext.LoadRules.Expanded);
                    TemplateInterpreter interpreter = new TemplateInterpreter(parameters);

                    cyviRix.FrameworkBO.Util.ChartAccess.ChartAccessUtilities util = new cyviRix.FrameworkBO.Util.ChartAccess.ChartAccessUtilities();
                    // Restriction lists are loaded for this one patient, taking the broken-glass
                    // patient and visit lists into account, and only that patient's entry is
                    // handed to the interpreter.
                    interpreter.RestrictedPatientItems = util.LoadRestrictedUidLists(objectContext,
                        userUid,
                        new List<Guid> { patientUid },
                        brokenGlassPatientUid,
                        brokenGlassVisitUid).GetRestrictedPatient(patientUid);

                    interpreter.Interpret(formattingtem, visitUid, textControl, rpnOptions, objectContext, false, true);
                    byte[] buffer = null;
                    textControl.Save(out buffer, BinaryStreamType.InternalUnicodeFormat);
                    return buffer;
                }
            }
        }

        /// <summary>
        /// Same as GenerateVisitTextAsRTFExt, with Guid.Empty passed as the visit assessment form.
        /// </summary>
        public string GenerateVisitTextAsRTF(IDBContext dbContext,
            Guid userUid,
            Guid visitUid,
            Guid patientUid,
            Guid templateUid,
            List<Guid> brokenGlassPatientUid,
            List<Guid> brokenGlassVisitUid,
            RPNOptions rpnOptions,
            TemplateInterpreter.UIParameters parameters)
        {
            return GenerateVisitTextAsRTFExt(dbContext, userUid,
                visitUid, patientUid, templateUid,
                brokenGlassPatientUid,
                brokenGlassVisitUid,
                rpnOptions,
                parameters,
                Guid.Empty
                );
        }

        /// <summary>
        /// Differs from GenerateVisitText only in setting VisitAssessmentFormUid on the interpreter
        /// and in returning RTF text instead of binary data.
        /// </summary>
        public string GenerateVisitTextAsRTFExt(IDBContext dbContext,
            Guid userUid,
            Guid visitUid,
            Guid patientUid,
            Guid templateUid,
            List<Guid> brokenGlassPatientUid,
            List<Guid> brokenGlassVisitUid,
            RPNOptions rpnOptions,
            TemplateInterpreter.UIParameters parameters,
            Guid visitAssessmentFormUid)
        {
            using (ObjectContext objectContext = dbContext.GetObjectContext("GenerateVisitText", true, null))
            {
                using (PrmServerTextControl textControl = new PrmServerTextControl())
                {
                    textControl.Create();
                    ListFormattingTemplate formattingtem = objectContext.GetObjectFromTable<ListFormattingTemplate>(templateUid, ObjectContext.LoadRules.Expanded);
                    if (formattingtem == null)
                        formattingtem = objectContext.GetObjectFromTable<ListFormattingTemplate>(SystemGuid.DefaultRPNTemplate, ObjectContext.LoadRules.Expanded);
                    TemplateInterpreter interpreter = new TemplateInterpreter(parameters);

                    cyviRix.FrameworkBO.Util.ChartAccess.ChartAccessUtilities util = new cyviRix.FrameworkBO.Util.ChartAccess.ChartAccessUtilities();
                    interpreter.VisitAssessmentFormUid = visitAssessmentFormUid;
                    interpreter.RestrictedPatientItems = util.LoadRestrictedUidLists(objectContext,
                        userUid,
                        new List<Guid> { patientUid },
                        brokenGlassPatientUid,
                        brokenGlassVisitUid).GetRestrictedPatient(patientUid);

                    interpreter.Interpret(formattingtem, visitUid, textControl, rpnOptions, objectContext, false, true);
                    string buffer = null;
                    textControl.Save(out buffer, StringStreamType.RichTextFormat);
                    return buffer;
                }
            }
        }

        /// <summary>
        /// Returns false only for an empty signature uid; otherwise it stamps the attachment and
        /// returns true, and any failure surfaces as an exception.
        /// </summary>
        public bool SignDocument(IDBContext dbContext,
            Guid providerSignatureUid,
            Guid attachmentUid)
        {
            if (providerSignatureUid == Guid.Empty)
                return false;

            using (ObjectContext objectContext = dbContext.GetObjectContext("SignDocument", true, null))
            {
                using (PrmServerTextControl textControl = new PrmServerTextControl())
                {
                    textControl.Create();

                    Attachment attachment = objectContext.GetObjectFromTable<Attachment>(attachmentUid, ObjectContext.LoadRules.Expanded);
                    // The content type must equal 'pdf' or '.pdf' exactly, with case counted;
                    // anything else is read as UTF-8 RTF text.
                    bool attachmentIsPDF = string.Compare(attachment.AttachmentContentType, @"pdf")==0 || string.Compare(attachment.AttachmentContentType, @".pdf")==0;
                    if (attachmentIsPDF)
                        textControl.Load(attachment.AttachmentData, BinaryStreamType.AdobePDF);
                    else
                        textControl.Load(System.Text.Encoding.UTF8.GetString(attachment.AttachmentData), StringStreamType.RichTextFormat);

                    ProviderSignature signature = objectContext.GetObjectFromTable<ProviderSignature>(
                        providerSignatureUid, ObjectContext.LoadRules.Expanded);


                    // The bitmap is disposed when this block ends, after the stamp has been added
                    // and the document saved.
                    using (Bitmap bitMap = signature.GetSignatureImage(DisplaySignatureInkWidth, DisplaySignatureInkHeight, Color.White))
                    {
                        // Places the selection at the end of the existing text so the approval
                        // line is appended after all current content.
                        textControl.Selection = new TXTextControl.Selection(textControl.Text.Length, 1);
                        // The line reads 'Approved by:', the signer's formal full name, 'on' and
                        // the current local time as month/day/year with a 12-hour clock and AM/PM,
                        // framed by new lines.
                        textControl.Selection.Text = string.Format("\r\nApproved by: {0} on {1}\r\n",
                            signature.Provider.Person.FullNameFormal,
                            DateTime.Now.ToString("MM/dd/yyyy hh:mm tt"));
                        TXTextControl.Image stamp = new TXTextControl.Image(ResizeImage(bitMap, 0.4f));
                        // The stamp goes one position past the end of the text, after the approval
                        // line just inserted.
                        textControl.InputPosition = new TXTextControl.InputPosition(textControl.Text.Length + 1);
                        textControl.Images.Add(stamp, textControl.Text.Length + 1);

                        byte[] saveBuffer = null;
                        // Saved in the same format it was loaded in; RTF is encoded back to UTF-8
                        // to match how it was read.
                        if (attachmentIsPDF)
                            textControl.Save(out saveBuffer, BinaryStreamType.AdobePDF);
                        else
                        {
                        string saveBufferString = null;
                            textControl.Save(out saveBufferString, StringStreamType.RichTextFormat);
                            saveBuffer = System.Text.Encoding.UTF8.GetBytes(saveBufferString);
                    }

                        // Replaces the stored content and saves at once, inside the context opened
                        // for this call.
                        attachment.AttachmentData = saveBuffer;
                        objectContext.SaveChanges();
                    }
                }
            }
 			return true;          
        }

        /// <summary>
        /// Releases only the context opened by CreateDocuments; the other methods dispose their own
        /// contexts.
        /// </summary>
        public void Dispose()
        {
            if (objectContext != null && OCBelongsToMe)
                objectContext.Dispose();
        }

      
        /// <summary>
        /// Builds the link, the group, the attachment and a collection letter print queue entry for
        /// one rendered letter, then returns the new attachment uid.
        /// </summary>
        private Guid CreateLetterAttachment(TXTextControl.ServerTextControl textControl, string nameModifier, Guid accountResponsiblePartyUid)
        {
            Guid newAttachmentUid = new Guid();
            //1. create a group
            RelAttachmentGroupFactory rel_attachment_group_factory = new RelAttachmentGroupFactory(objectContext);
            RelAttachmentGroup rel_attachment_group = rel_attachment_group_factory.CreateObject();
            rel_attachment_group.Inactive = false;
            // The link is made to an account responsible party rather than to a person.
            rel_attachment_group.AccountResponsiblePartyUid = accountResponsiblePartyUid;

            AttachmentGroupFactory attachment_group_factory = new AttachmentGroupFactory(objectContext);
            AttachmentGroup attachment_group = attachment_group_factory.CreateObject();
            // Example: a template named 'Past Due' gives the group name 'Modelled From Past Due'.
            attachment_group.Name = "Modelled From " + nameModifier;
            rel_attachment_group.AttachmentGroupUid = attachment_group.AttachmentGroupUid;

            //2. create its atttachments
            newAttachmentUid = CreateLetterAttachmentObjects(attachment_group, textControl, nameModifier);

            //create a collection letter print queue entry
            CollectionLetterPrintQueueFactory collection_letter_print_queue_factory = new CollectionLetterPrintQueueFactory(objectContext);
            CollectionLetterPrintQueue collection_letter_print_queue = collection_letter_print_queue_factory.CreateObject();
            // The print queue entry refers to the link object rather than directly to the group.
            collection_letter_print_queue.RelAttachmentGroupUid = rel_attachment_group.RelAttachmentGroupUid;
            // Second save on this path; CreateLetterAttachmentObjects has already saved the group
            // and the attachment.
            objectContext.SaveChanges();

            return newAttachmentUid;
        }

        private Guid CreateLetterAttachmentObjects(AttachmentGroup group, TXTextControl.ServerTextControl textControl, string nameModifier)
        {

            // The group's type is fixed to the generated-document type here rather than taken from
            // the caller.
            group.AttachmentTypeUid = SystemGuid.AttachmentTypeGeneratedDocument;

            AttachmentFactory attachment_factory = new AttachmentFactory(objectContext);
            Attachment attachment = attachment_factory.CreateObject();
            attachment.AttachmentGroupUid = group.AttachmentGroupUid;
            attachment.FileName = nameModifier;
            attachment.FileExtension = ".rtf";
            attachment.AttachmentContentType = attachment.FileExtension;
            attachment.DisplayOrder = 1;

            // Attachment content.
            RawAttachment raw_attachment = attachment.RawAttachment;
            if (raw_attachment == null)
            {
                RawAttachmentFactory rawfactory = new RawAttachmentFactory(objectContext);
                raw_attachment = rawfactory.CreateObject(attachment.AttachmentUid);
            }
            string sBuffer = null;
            textControl.Save(out sBuffer, StringStreamType.RichTextFormat);
            // Encoding.ASCII stores one byte per character and turns any character above 127 into
            // '?'.
            raw_attachment.AttachmentContent = System.Text.Encoding.ASCII.GetBytes(sBuffer);
            //varbinary Size
            attachment.AttachmentContentSize = System.Text.Encoding.ASCII.GetByteCount(sBuffer);
            // The size that is kept is the byte length of the stored content.
            attachment.AttachmentContentSize = raw_attachment.AttachmentContent.Length;

            objectContext.SaveChanges();
            return attachment.AttachmentUid;

        }

        private Bitmap ResizeImage(Bitmap bm, float sizingFactor)
        {

            // Both sides are truncated toward zero, so 384 by 158 at 0.4 gives 153 by 63.
            int bmpWidth = (int)(bm.Width * sizingFactor);
            int bmpHeight = (int)(bm.Height * sizingFactor);

            return TemplateInterpreter.ScaleBitmap(bm, bmpWidth, bmpHeight);
        }

		#endregion
    }
}
