/*
 * Static helpers for directory processing: a digit-only check, accumulation of pharmacy import
 * error text, and a shared logger.
 */
using System;
using System.DirectoryServices;
using log4net;

namespace FrameworkBO.Util.Surescripts {
    using System.Xml.Linq;
    using cyviRix.Framework.Util;
    using ApplicationServer.Interfaces;

    public static class DirectoryServiceUtil {

        /// <summary>
        /// Empty input returns true. Char.IsDigit also accepts non-ASCII Unicode decimal digits.
        /// </summary>
        public static bool IsNumeric(string numberString) {
            foreach (var c in numberString) {
                if (!Char.IsDigit(c)) {
                    return false;
                }
            }
            return true;
        }

        public static void FormatPharmacyDirectoryDownloadErrorMessage(string NCPDPID, XElement element, OverflowException e, ref ProcessingErrorType errorType, ref string errorMsg) {
            // A CRLF separates entries only when text already exists. The error type is always
            // raised to Error.
            if (!string.IsNullOrEmpty(errorMsg)) {
                errorMsg += "\r\n";
            }
            errorMsg += string.Format("Import pharmacy error NCPDPID=\"{0}\"\r\n{1}\r\n{2}", NCPDPID, element.ToString(), e.ToString());
            errorType = ProcessingErrorType.Error;
        }

        public static ILog Logger {
            get {
                // The logger is looked up again on every access.
                return Logging.GetLogger("eRxService");
            }
        }
    }
}
