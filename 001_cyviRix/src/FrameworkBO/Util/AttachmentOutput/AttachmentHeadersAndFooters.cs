/*
 * Adds disclosure headers and footers to an RTF or PDF attachment and keeps the result alongside
 * the original bytes. AddHeadersAndFootersIfMissing picks a path from the file extension. Each
 * path asks the formatter factory for a formatter over the original bytes, removes empty pages,
 * adds the header and footer, saves into updatedBytes and sets hasBeenUpdated, which
 * AttachmentBytes reads. For any other extension nothing runs, and the original bytes are
 * returned.
 */
using cyviRix.Framework.Util;
using FrameworkBO.FormattingTemplates.TXTextControlServices;
using cyviRix.FrameworkBO.Interfaces.Util.AttachmentOutput;
using System.Collections.Specialized;
using System.Threading.Tasks;
using TXTextControl;

namespace FrameworkBO.Util.AttachmentOutput
{
    public class AttachmentHeadersAndFooters
    {
        private readonly string fileNameWithExtension;

        private readonly byte[] originalBytes;    
        private bool hasBeenUpdated;
        private byte[] updatedBytes;
        private readonly IAttachmentFormatterFactory _attachmentFormatterFactory;

        public AttachmentHeadersAndFooters(IAttachmentFormatterFactory attachmentFormatterFactory, byte[] bytes, string fileNameWithExtension)
        {
            originalBytes = bytes;
            this.fileNameWithExtension = fileNameWithExtension;
            hasBeenUpdated = false;
            _attachmentFormatterFactory = attachmentFormatterFactory;
        }

        public byte[] AttachmentBytes
        {
            get
            {
                if (!hasBeenUpdated)
                {
                    return originalBytes;
                }

                return updatedBytes;
            }
        }

        /// <summary>
        /// Only the "rtf" and "pdf" results are handled. The RTF branch runs synchronously, while
        /// the PDF branch awaits the asynchronous factory.
        /// </summary>
        public async Task AddHeadersAndFootersIfMissing(NameValueCollection parameters)
        {
            var attachType = AttachmentTypeNormalizer.GetAttachmentTypeFromFileExtension(fileNameWithExtension);
            switch (attachType)
            {
                case "rtf":
                    this.AddHeaderAndFootersToStringStreamTypeDocument(parameters, StringStreamType.RichTextFormat);
                    break;
                case "pdf":
                    await this.AddHeaderAndFootersToBinaryStreamTypeDocument(parameters, BinaryStreamType.AdobePDF);
                    break;
            }                               
        }

        // This function is currently for RTF documents but also documents of type StringStreamType
        private void AddHeaderAndFootersToStringStreamTypeDocument(NameValueCollection parameters, StringStreamType stringStreamType)
        {
            // The formatter is disposed when the block ends, after the updated bytes have been
            // stored.
            using (var formatter = this._attachmentFormatterFactory.CreateForNonPdf(parameters, originalBytes, stringStreamType))
            {
                formatter.RemoveEmptyPages();
                formatter.AddDisclosureHeaderAndFooter();

                string updatedStr;
                // Saving in the same string stream type keeps RTF output as RTF; only the header
                // and footer change, not the format.
                formatter.TextControl.Save(out updatedStr, stringStreamType);

                // The string is turned back into bytes, so AttachmentBytes returns bytes on both
                // paths.
                updatedBytes = EncodingUtil.StringToBytes(updatedStr);
                hasBeenUpdated = true;
            }
        }

        private async Task AddHeaderAndFootersToBinaryStreamTypeDocument(NameValueCollection parameters, BinaryStreamType binaryStreamType)
        {
            using (var formatter = await this._attachmentFormatterFactory.CreateAsync(parameters, originalBytes, binaryStreamType, binaryStreamType))
            {
                formatter.RemoveEmptyPages();
                formatter.AddDisclosureHeaderAndFooter();
                FrameworkBO.FormattingTemplates.ITextControl txtControl;
                // When the formatter exposes a text control, that control is saved directly as PDF
                // after its symbol fonts are fixed. Otherwise the formatter produces the print
                // bytes itself.
                if(formatter.TryGetControl(out txtControl))
                {
                    new TXTextControlFormattingService().FixSymbolFonts(txtControl);
                    txtControl.Save(out updatedBytes, BinaryStreamType.AdobePDF);                    
                }
                else
                {
                    updatedBytes = formatter.SaveForPrint();
                }

                // This is set only after updatedBytes holds the new data, so the getter switches
                // to complete output.
                hasBeenUpdated = true;
            }
        }
    }
}
