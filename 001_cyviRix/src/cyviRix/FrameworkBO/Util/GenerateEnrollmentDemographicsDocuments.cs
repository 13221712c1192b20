/*
 * Renders a list formatting template for a patient into a server-side text control and stores the
 * result as a new RTF attachment owned by that patient. Both public entry points look up the
 * template, run the template interpreter into a fresh text control, and hand the control to
 * CreateAttachment. CreateAttachment builds the attachment group, its link to the person, the
 * attachment record and its raw content. The interface-engine entry point works inside a
 * caller-supplied object context and leaves saving to the caller, while the other opens its own
 * context and saves it. Failures come back as an XML error string rather than an exception, and an
 * empty string means success.
 */
using System;
using System.Text;
using TXTextControl;
using cyviRix.Prm.BusinessObject;
using FrameworkBO.FormattingTemplates;
using Neo.Core;
using System.Diagnostics;
using cyviRix.Framework.Interfaces;
using cyviRix.Prm.BusinessObject.NonEntityObjects.GenericBusinessObject;
using Neo.Framework;

namespace cyviRix.FrameworkBO.Util
{
    /// <summary>
    /// Holds no state, and Dispose does nothing, so wrapping it in using only satisfies the
    /// interface.
    /// </summary>
    public class GenerateEnrollmentDemographicsDocuments : IDisposable
    {
         #region Constructors

        public GenerateEnrollmentDemographicsDocuments()
        {
            
        }
 
        #endregion

        #region Methods

        /// <summary>
        /// Generates a document for the patient from the formatting template and 
        /// stores it as an attachment.
        /// </summary>
        public string CreateDocumentFromInterfaceEngine(Guid inPatientUid,
            Guid inTemplateUid, Guid inAttachmentTypeUid,
            ObjectContext inOC)
        {
            // Stays empty on success, so callers tell success from failure by checking for an
            // empty return.
            string errorMessage = string.Empty;

            try
            {
                ListFormattingTemplateFactory flf = new ListFormattingTemplateFactory(inOC);

                ListFormattingTemplate formattingtem = flf.FindObject(inTemplateUid);
                // A missing template ends the call early with an error whose stack element names
                // CreateDocument rather than this method.
                if (formattingtem == null) return "<error><message>TemplateUid " + inTemplateUid.ToString() + " does not exist.</message><stack>cyviRix.FrameworkBO.Util.GenerateEnrollmentDemographicsDocuments.CreateDocument()</stack></error>";

                string templateName = formattingtem.Name; 
                TemplateInterpreter interpreter = new TemplateInterpreter();

                // The control is disposed when this block ends, so the RTF must be captured by
                // CreateAttachment inside it.
                using (PrmServerTextControl textControl = new PrmServerTextControl())
                {
                    // The control has to be created before the interpreter can write the template
                    // output into it.
                    textControl.Create();
                    interpreter.Interpret(formattingtem, inPatientUid, textControl, false, inOC);
                    // Only adds objects to inOC and saves nothing, so the caller must save inOC
                    // for the attachment to persist.
                    CreateAttachment(textControl, templateName, inPatientUid, inAttachmentTypeUid, inOC);

                }
            }
            catch (Exception e)
            {
                // Any exception from the lookup, the interpretation or the attachment creation is
                // turned into the same XML error form as the missing-template case.
                errorMessage = string.Format("<error><message>{0}</message><stack>{1}</stack></error>", e.Message, e.StackTrace);
            }

            return errorMessage;
        }

        public string CreateDocumentFromPrm(IDBContext inIDBContext,
            Guid inPatientUid, Guid inTemplateUid, Guid inAttachmentTypeUid)
        {
            string errorMessage = string.Empty;

            try
            {
                // The context is opened here and disposed at the end of the block, so everything
                // must be saved inside it.
                using (ObjectContext objectContext = inIDBContext.GetObjectContext("GenerateEnrollmentDemographicsDocuments", true, null))
                {

                    ListFormattingTemplateFactory flf = new ListFormattingTemplateFactory(objectContext);

                    ListFormattingTemplate formattingtem = flf.FindObject(inTemplateUid);
                    // Returning here disposes the context without SaveChanges, so nothing is
                    // written.
                    if (formattingtem == null) return "<error><message>TemplateUid " + inTemplateUid.ToString() + " does not exist.</message><stack>cyviRix.FrameworkBO.Util.GenerateEnrollmentDemographicsDocuments.CreateDocument()</stack></error>";

                    string templateName = formattingtem.Name;
                    TemplateInterpreter interpreter = new TemplateInterpreter();

                    using (PrmServerTextControl textControl = new PrmServerTextControl())
                    {
                        textControl.Create();
                        interpreter.Interpret(formattingtem, inPatientUid, textControl, false, objectContext);
                        CreateAttachment(textControl, templateName, inPatientUid, inAttachmentTypeUid, objectContext);

                    }
                    // Saves the link, group, attachment and raw content created by
                    // CreateAttachment in one call; an exception here is reported through the
                    // catch below.
                    objectContext.SaveChanges();
                }
          }
            catch (Exception e)
            {
                errorMessage = string.Format("<error><message>{0}</message><stack>{1}</stack></error>", e.Message, e.StackTrace);
            }

            return errorMessage;
        }


        public void Dispose()
        {
        }

        /// <summary>
        /// Creates an attachment group with an attachment holding the generated document.
        /// </summary>
        /// <param name="textControl">Text control holding the generated document.</param>
        /// <param name="templateName">
        /// String whose value will be appended to the attachment group name field.
        /// </param>
        /// <returns>UID of the Attachment for the generated document.</returns>
        private Guid CreateAttachment(TXTextControl.ServerTextControl textControl, string templateName, Guid personUid, Guid attachmentTypeUid, ObjectContext oc)
        {

            // The person is tied to the new group through a RelAttachmentGroup whose
            // AttachmentGroupUid points at that group, while the group itself carries the
            // attachment type.
            RelAttachmentGroupFactory rel_attachment_group_factory = new RelAttachmentGroupFactory(oc);
            RelAttachmentGroup rel_attachment_group = rel_attachment_group_factory.CreateObject();
            rel_attachment_group.Inactive = false;
            rel_attachment_group.PersonUid = personUid;

            AttachmentGroupFactory attachment_group_factory = new AttachmentGroupFactory(oc);
            AttachmentGroup attachment_group = attachment_group_factory.CreateObject();
            // Example: a template named Intake gives the group name 'Generated From Intake' and
            // the attachment file name 'Intake'.
            attachment_group.Name = "Generated From " + templateName;
            attachment_group.AttachmentTypeUid = attachmentTypeUid;
            rel_attachment_group.AttachmentGroupUid = attachment_group.AttachmentGroupUid;

            AttachmentFactory attachment_factory = new AttachmentFactory(oc);
            Attachment attachment = attachment_factory.CreateObject();
            attachment.AttachmentGroupUid = attachment_group.AttachmentGroupUid;
            attachment.FileName = templateName;
            attachment.FileExtension = ".rtf";
            attachment.AttachmentContentType = attachment.FileExtension;
            attachment.DisplayOrder = 1;

            // Attachment content.
            RawAttachment raw_attachment = attachment.RawAttachment;
            // Reuses the attachment's raw content object if one is already there, otherwise
            // creates one keyed by the new attachment's uid.
            if (raw_attachment == null)
            {
                RawAttachmentFactory rawfactory = new RawAttachmentFactory(oc);
                raw_attachment = rawfactory.CreateObject(attachment.AttachmentUid);
            }
            string sBuffer = null;
            textControl.Save(out sBuffer, StringStreamType.RichTextFormat);
            // Encoding.ASCII writes one byte per character and turns any character above 127 into
            // '?'.
            raw_attachment.AttachmentContent = System.Text.Encoding.ASCII.GetBytes(sBuffer);
            //varbinary Size
            attachment.AttachmentContentSize = System.Text.Encoding.ASCII.GetByteCount(sBuffer);
            // The size that is kept is the byte length of the stored content, which under ASCII
            // equals the count computed on the line above.
            attachment.AttachmentContentSize = raw_attachment.AttachmentContent.Length;
            return attachment.AttachmentUid;
        }
        #endregion
    }
}
