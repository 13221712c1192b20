using cyviRix.Framework.Util;
using Neo.Core;

namespace FrameworkBO.Util.AttachmentOutput
{
    /// <summary>
    /// Class to standardize the type of an attachment.  The types originate from varying locations so need to be standardized.
    /// </summary>
    public static class AttachmentTypeNormalizer
    {
        /// <summary>
        /// This is the preferred method of getting a normalized type from an attachments. 
        /// It knows whether attachment.FileExtension or attachment.AttachmentContentType (i.e. it knows which would have the most reliable value)
        /// </summary>
        /// <param name="attachment"></param>
        /// <returns></returns>
        public static string GetAttachmentType(cyviRix.Prm.BusinessObject.Attachment attachment)
        {
            // Any CDA section link makes the type "ccd", whatever the content type or extension
            // says.
            if (attachment.CDASectionUid != System.Guid.Empty)
            {
                return "ccd";
            }
            // Old database (bad data?), we are seeing AttachmentContentType = "application/octet-stream" for docs.
            var type = !string.IsNullOrEmpty(attachment.AttachmentContentType)
                && !string.Equals(attachment.AttachmentContentType, "application/octet-stream", System.StringComparison.OrdinalIgnoreCase)
                ? attachment.AttachmentContentType : attachment.FileExtension;
            // A non-empty content type other than "application/octet-stream" wins over the extension. Content types that are not
            // in the normalizer's list come back unchanged.
            return GetNormalizedAttachmentType(type);
        }

        /// <summary>
        /// In case of file name we have to fetch extension from file and then normalize it. 
        /// </summary>
        /// <param name="fileNameWithExtension"></param>
        /// <returns></returns>
        public static string GetAttachmentTypeFromFileExtension(string fileNameWithExtension)
        {
            // The file name must include its extension for any mapping to apply.
            var type = FileNameHelper.GetExtensionFromFileName(fileNameWithExtension);
            return GetNormalizedAttachmentType(type);
        }

        /// <summary>
        /// Helper method to determine if an attachment is of doc or docX format.
        /// Note Doc and DocX formats are used interchageably here.
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public static bool IsDocTypeAttachment(string fileName)
        {
            var type = GetAttachmentTypeFromFileExtension(fileName);
            // Both doc and docx count, so a docx file takes the same path as a doc file.
            if (type == "doc" || type == "docx")
                return true;
            return false;
        }

        /// <summary>
        /// Helper method to determine if an attachment is of supported image type or not.
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public static bool IsImageTypeAttachment(string fileName)
        {
            var type = GetAttachmentTypeFromFileExtension(fileName);
            switch (type)
            {
                // Only the normalized short forms are listed. "jpeg" and "tiff" are already turned
                // into "jpg" and "tif" before this switch.
                case "jpg": case "bmp": case "gif":
                case "png": case "tif": case "jpeg": case "tiff":
                    return true;
                default:
                    return false;
             }
        }

        /// <summary>
        /// Helper method to determine if an attachment is of rtf type or not.
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public static bool IsRtfTypeAttachment(string fileName)
        {
            var type = GetAttachmentTypeFromFileExtension(fileName);
            if (type == "rtf")
                return true;
            return false;
        }

        /// <summary>
        /// This method will map a type to a normalized value,
        /// e.g. from an image attachment, this might have a value of 'jpeg' or '.jpg' or 'JPG', need all of those to map to 'jpg'
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public static string GetNormalizedAttachmentType(string type)
        {
            // Null, empty and whitespace-only input all give an empty string, never null.
            if (string.IsNullOrWhiteSpace(type))
            {
                return string.Empty;
            }
            // Method will format known extension to standard MIME file extension. Unknown file extensions will be returned unchanged.
            switch (type.ToLower())
            {
                case "rtf": case ".rtf": return "rtf";
                case "doc": case ".doc": return "doc";
                case "docx": case ".docx": return "docx";
                case "pdf": case ".pdf": return "pdf";
                case "xml": case ".xml": return "xml";
                case "htm": case "html": case ".htm": case ".html": return "html";
                case "ccd": case ".ccd": return "ccd";
                case "txt": case ".txt": return "txt";
                case "jpg": case "jpeg":
                case ".jpg": case ".jpeg":return "jpg";
                case "bmp": case ".bmp": return "bmp";
                case "gif": case ".gif": return "gif";
                case "png": case ".png": return "png";
                case "tif": case ".tif":
                case "tiff": case ".tiff":return "tif";

                default:
                    // The default returns the original input, not the lower-cased form, so "ABC"
                    // stays "ABC" and ".abc" keeps its dot.
                    return type;
            }
        }
    }
}
