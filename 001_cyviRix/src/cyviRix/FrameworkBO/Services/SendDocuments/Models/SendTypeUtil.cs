/*
 * Gives two text forms of a SendType. AsText returns a display label, and the extension method
 * AsAuditText returns a short audit code. Any value without a case, including ones added to the
 * enum later, falls to "unknown".
 */
using System;

namespace cyviRix.FrameworkBO.Services.SendDocuments.Models
{
    public static class SendTypeUtil
    {
        public static String AsText(SendType sendType)
        {
            switch (sendType)
            {
                case SendType.None:
                    return "None";
                case SendType.DirectCommunicationEmail:
                    return "Direct Message";
                case SendType.Fax:
                    return "Fax";
                case SendType.Print:
                    return "Print";
                case SendType.SaveToFile:
                    return "SaveToFile";
                case SendType.SecureMail:
                    return "Secure Mail";
                case SendType.DefaultPreference:
                    return "Default";
                default:
                    return "unknown";
            }
        }

        /// <summary>
        /// None and DefaultPreference have no audit code. For example, SendType.Fax gives "faxdoc",
        /// but DefaultPreference gives "unknown", the same as an unlisted value.
        /// </summary>
        public static String AsAuditText(this SendType sendType)
        {
            switch (sendType)
            {
                case SendType.DirectCommunicationEmail:
                    return "directMessage";
                case SendType.Fax:
                    return "faxdoc";
                case SendType.Print:
                    return "print";
                case SendType.SaveToFile:
                    return "saveToFile";
                case SendType.SecureMail:
                    return "secureMail";
                default:
                    return "unknown";
            }
        }
    }
}
