/*
 * Prepares a patient attachment for output in two steps. First the disclosure header and footer
 * are added in the attachment's original format; then the result is passed to the converter for
 * RTF-to-PDF conversion. Both steps go through injected services and write into the updated
 * fields. hasBeenUpdated tells the three getters whether to return the original or the updated
 * bytes, name and extension. Callers create one instance per attachment and call one MakeReady
 * overload once; the overloads differ only in how the print parameters are built.
 */
using cyviRix.Prm.BusinessObject;
using cyviRix.FrameworkBO.Interfaces;
using Neo.Core;
using cyviRix.Framework;
using cyviRix.Framework.Util;
using System;
using System.Collections.Specialized;

namespace FrameworkBO.Util.AttachmentOutput
{
	public class AttachmentOutputMakeReady : IDisclosableAttachmentOutput
    {
        private readonly byte[] originalAttachmemtBytes;
        private readonly string originalFileExtension;
        private readonly string originalFileNameWithExtension;
        /// <summary>
        /// Used to look up the patient whose data goes into the header and footer parameters.
        /// </summary>
        private readonly Guid patientUid;

        private bool hasBeenUpdated;
        private byte[] updatedAttachmentBytes;
        /// <summary>
        /// Stays null until the conversion step runs, so FileExtension returns null between the two
        /// steps.
        /// </summary>
        private string updatedFileExtension = null;
        private string updatedFileNameWithExtension;
        

        private readonly IAttachmentConverterService _converterService;
        private readonly IAttachmentOutputHeadersAndFootersService _ahafService;

        public AttachmentOutputMakeReady(
            IAttachmentConverterService converterService, 
            IAttachmentOutputHeadersAndFootersService ahafService, 
            byte[] bytes, 
            string origFileNameWithExtension, 
            Guid patientUid)
        {
            if (bytes == null)
            {
                throw new ArgumentNullException(nameof(bytes), "attachment data is missing");
            }
            originalAttachmemtBytes = bytes;
            originalFileNameWithExtension = origFileNameWithExtension;
            // The extension is derived once here, so FileExtension needs no parsing before an
            // update.
            originalFileExtension = FileNameHelper.GetExtensionFromFileName(origFileNameWithExtension);
            this.patientUid = patientUid;
            hasBeenUpdated = false;
            updatedAttachmentBytes = null;
            updatedFileNameWithExtension = string.Empty;

            _converterService = converterService;
            _ahafService = ahafService;
        }

        public byte[] AttachmentBytes
        {
            get
            {
                if (!hasBeenUpdated)
                {
                    return originalAttachmemtBytes;
                }

                return updatedAttachmentBytes;
            }
        }
        
        public string FileNameWithExtension
        {
            get
            {
                if (!hasBeenUpdated)
                {
                    return originalFileNameWithExtension;
                }

                return updatedFileNameWithExtension;
            }
        }

        public string FileExtension
        {
            get
            {
                if (!hasBeenUpdated)
                {
                    return originalFileExtension;
                }

                return updatedFileExtension;
            }
        }

        /// <summary>
        /// Gets the document from an attachment, converts the document to PDF if necessary, 
        /// and adds a header and footer
        /// </summary>
        public void MakeReady(ObjectContext objectContext, Attachment attachment, string printedByName)
        {
            // An attachment without a formatting template is left as it is: no header, no
            // conversion, and the getters keep returning the original data.
            if(attachment.FormattingTemplateUid == Guid.Empty)
            {
                return;
            }
            // Headers are added before conversion, so the header and footer service still sees the
            // original format.
            AddHeaderAndFooters(objectContext, attachment, printedByName);
            // AttachmentBytes now returns the bytes that carry the headers, so those are what get
            // converted.
            this.ConvertContentsToPdfIfRequired(AttachmentBytes);
        }

        public void MakeReady(ObjectContext objectContext, string printedByName, NeoDate visitDate)
        {
            AddHeaderAndFooters(objectContext, printedByName, visitDate);
            this.ConvertContentsToPdfIfRequired(AttachmentBytes);
        }

        /// <summary>
        /// Looks at the document type and converts the document type to PDF if necessary
        /// </summary>
        private void ConvertContentsToPdfIfRequired(byte[] origBytes)
        {
            // The original file name is passed explicitly. Once the header step has set
            // hasBeenUpdated, FileNameWithExtension returns updatedFileNameWithExtension, which is
            // still empty at this point.
            var convertedAttachment = _converterService.ConvertRtfToPdf(origBytes, this.originalFileNameWithExtension);

            this.updatedFileNameWithExtension = convertedAttachment.FileNameWithExtension;
            // The extension is taken from the name the converter returns, so it follows the format
            // the converter produced.
            this.updatedFileExtension = FileNameHelper.GetExtensionFromFileName(this.updatedFileNameWithExtension);
            this.updatedAttachmentBytes = convertedAttachment.AttachmentBytes;
            this.hasBeenUpdated = true;
        }

        /// <summary>
        /// Encodes all pertinent attachment data into Name Value pairs then
        /// Adds headers and footers to a document that may be the final version of the document or be
        /// a template that needs to be resolved.
        /// </summary>
        private void AddHeaderAndFooters(ObjectContext objectContext, Attachment attachment, string printedByName)
        {
            var patientFactory = new PatientFactory(objectContext);
            var patient = patientFactory.FindObject(patientUid);
            NameValueCollection parameters = AttachmentPrintParameters.Create(attachment, patient, printedByName);

            // This runs while hasBeenUpdated is still false, so AttachmentBytes and
            // FileNameWithExtension still give the original data and name.
            this.updatedAttachmentBytes = _ahafService.AddHeadersAndFootersIfMissing(parameters, this.AttachmentBytes, FileNameWithExtension);
            this.hasBeenUpdated = true;
        }

        /// <summary>
        /// Adds headers and footers for output that has no attachment record
        /// </summary>
        private void AddHeaderAndFooters(ObjectContext objectContext, string printedByName, NeoDate visitDate)
        {
            var patientFactory = new PatientFactory(objectContext);
            var patient = patientFactory.FindObject(patientUid);
            // Works like the attachment overload, except that the parameters come from the
            // patient, the printer's name and the visit date.
            NameValueCollection parameters = AttachmentPrintParameters.CreateWithoutAttachment(patient, printedByName, visitDate);

            this.updatedAttachmentBytes = _ahafService.AddHeadersAndFootersIfMissing(parameters, this.AttachmentBytes, FileNameWithExtension);
            this.hasBeenUpdated = true;
        }
    }
}
