/*
 * Turns a Word or RTF attachment into PDF bytes through a text control, while keeping the original
 * data reachable. The constructor stores the original bytes and name. ConvertDocToPdf and
 * ConvertRtfToPdf each check the original file name, load the bytes into a newly created text
 * control, save PDF output into convertedAttachmentBytes and then set hasBeenConverted. The
 * AttachmentBytes and FileNameWithExtension getters read that flag: before a conversion they
 * return the originals, and afterwards the PDF data with a .pdf name. A conversion whose type
 * check fails leaves every field untouched.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Font = System.Drawing.Font;
using FrameworkBO.FormattingTemplates;
using FrameworkBO.FormattingTemplates.TXTextControlServices;
using cyviRix.Framework.Util;
using cyviRix.FrameworkBO.Interfaces;
using TXTextControl;

namespace FrameworkBO.Util.AttachmentOutput
{
    public class AttachmentConverter : IConvertedAttachment
    {
        protected readonly byte[] originalAttachmemtBytes;
        protected readonly string originalFileNameWithExtension;

        protected byte[] convertedAttachmentBytes;
        protected string convertedFileNameWithExtension;
        /// <summary>
        /// Both getters switch on this flag. It is set only by DocumentHasBeenConverted, after the
        /// converted bytes have been written.
        /// </summary>
        protected bool hasBeenConverted;
        protected readonly TXTextControlFormattingService _formattingService;
        protected readonly ITextControlFactory _textControlFactory;
    
        public AttachmentConverter(ITextControlFactory textControlFactory, byte[] bytes, string origFileNameWithExtension)
        {
            // Only the data is checked here; a null name is stored as it is.
            if (bytes == null)
            {
                throw new ArgumentNullException(nameof(bytes), "attachment data is missing");
            }
            originalAttachmemtBytes = bytes;
            originalFileNameWithExtension = origFileNameWithExtension;
            hasBeenConverted = false;
            convertedAttachmentBytes = null;
            convertedFileNameWithExtension = string.Empty;
            _formattingService = new TXTextControlFormattingService();
            _textControlFactory = textControlFactory;
        }

        public byte[] AttachmentBytes
        {
            get
            {
                if (!hasBeenConverted)
                {
                    return originalAttachmemtBytes;
                }
                return convertedAttachmentBytes;
            }
        }

        public string FileNameWithExtension
        {
            get
            {
                if (!hasBeenConverted)
                {
                    return originalFileNameWithExtension;
                }
                return convertedFileNameWithExtension;
            }
        }

        // If we have an original file attachment (that is in Document option under new attachment window) we need to convert it to PDF
        public void ConvertDocToPdf()
        {
            if (!AttachmentTypeNormalizer.IsDocTypeAttachment(originalFileNameWithExtension))
            {
                return;
            }
                
            using (var textControl = CreateTextControl())
            {
                // Word files are told apart by their content rather than their extension. A file
                // named as .doc that is really zip-based therefore still loads as
                // WordprocessingML.
                BinaryStreamType binaryStreamType = GetBinaryStreamTypeForDocTypeFile(originalAttachmemtBytes);

                textControl.Load(originalAttachmemtBytes, binaryStreamType);
                textControl.Save(out convertedAttachmentBytes, BinaryStreamType.AdobePDF);
                DocumentHasBeenConverted();
            }
        }

        public void ConvertRtfToPdf()
        {
            if (!AttachmentTypeNormalizer.IsRtfTypeAttachment(originalFileNameWithExtension))
            {
                return;
            }
                
            using (var textControl = CreateTextControl())
            {
                // RTF is loaded as text, so the bytes are first decoded to a string with
                // EncodingUtil before StringStreamType.RichTextFormat can be used.
                var content = EncodingUtil.BytesToString(originalAttachmemtBytes);
                textControl.Load(content, StringStreamType.RichTextFormat);
                // Symbol fonts are adjusted after loading and before saving, so the PDF is written
                // from the corrected content.
                _formattingService.FixSymbolFonts(textControl);
                textControl.Save(out convertedAttachmentBytes, BinaryStreamType.AdobePDF);
                DocumentHasBeenConverted();
            }
        }

        protected void UpdateFileName()
        {
            convertedFileNameWithExtension = 
                FileNameHelper.CreateFileNameWithNewExtension(originalFileNameWithExtension, ".pdf", true);
        }

        /// <summary>
        /// The name is updated before the flag is set, so both getters already have their converted
        /// values at the moment they switch over.
        /// </summary>
        protected void DocumentHasBeenConverted()
        {
            UpdateFileName();
            hasBeenConverted = true;
        }

        /// <summary>
        /// Builds a new control for each conversion, with Arial 10 as the default font and equal
        /// margins on all four sides. Create is called last, after these settings, and the caller
        /// disposes the result through its using block. The method is virtual so a subclass can
        /// supply a different control.
        /// </summary>
        protected virtual ITextControl CreateTextControl()
        {
            var textControl = _textControlFactory.Create();
            textControl.Font = new Font("Arial", 10f);
            textControl.PageMargins = new PageMargins
            {
                Bottom = 79.03,
                Left = 79.03,
                Right = 79.03,
                Top = 79.03
            };
            textControl.Create();
            return textControl;
        }

        /// <summary>
        /// A byte list shorter than two entries makes the index access throw, so empty attachment
        /// data fails here rather than in Load.
        /// </summary>
        protected BinaryStreamType GetBinaryStreamTypeForDocTypeFile(IList<byte> context)
        {
            var binaryStream = BinaryStreamType.MSWord; // default to doc
            // if the first 2 bytes are "PK" then it's a zip file (docx)
            if ((context[0] == (byte)'P') && (context[1] == (byte)'K'))
            {
                binaryStream = BinaryStreamType.WordprocessingML; // docx
            }
            return binaryStream;
        }
    }
}
