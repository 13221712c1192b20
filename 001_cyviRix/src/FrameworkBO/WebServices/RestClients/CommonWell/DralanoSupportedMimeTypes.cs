/*
 * Lists the MIME type strings accepted for documents and maps each one to a file extension.
 * SupportedTypes holds all eight constants. getFileExtension compares its input against them by
 * exact, case-sensitive string equality, so "TEXT/XML" matches nothing.
 */
using cyviRix.Framework.Exceptions;
using System.Collections.Generic;

namespace FrameworkBO.WebServices.RestClients.CommonWell
{
    public static class DralanoSupportedMimeTypes
    {
        public readonly static string XML = "text/xml";
        public readonly static string TEXT = "text/plain";
        public readonly static string PD = "application/pd";
        public readonly static string DICOM = "application/dicom";
        public readonly static string TIFF = "image/tiff";
        public readonly static string JPEG = "image/jpeg";
        public readonly static string GIF = "image/gif";
        public readonly static string PDF = "application/pdf";

        /// <summary>
        /// AsReadOnly wraps the list, so callers can read the entries but cannot add or remove them
        /// through this reference.
        /// </summary>
        public static IReadOnlyList<string> SupportedTypes = new List<string>() { XML, TEXT, DICOM, TIFF, JPEG, GIF, PDF, PD }.AsReadOnly();

        /// <summary>
        /// A null or unknown type fails every comparison below, so the method returns an empty
        /// string instead of throwing.
        /// </summary>
        public static string getFileExtension(string mimeType)
        {
            // Both application/pd and application/pdf give the same extension. For example,
            // getFileExtension("application/pd") returns ".pdf".
            if (mimeType == PDF || mimeType == PD)
            {
                return ".pdf";
            }
            if(mimeType == XML)
            {
                return ".xml";
            }
            if(mimeType == TEXT)
            {
                return ".txt";
            }
            if (mimeType == DICOM)
            {
                return ".dcm";
            }
            if (mimeType == TIFF)
            {
                return ".tif";
            }
            if (mimeType == JPEG)
            {
                return ".jpg";
            }
            if (mimeType == GIF)
            {
                return ".gif";
            }
            // Can't find the file extension right now
            return "";
        }
    }
}
