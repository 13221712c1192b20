/*
 * Checks address syntax for document sending, with one rule for optional email fields and a
 * stricter one for required Direct addresses.
 */
using cyviRix.FrameworkBO.Services.SendDocuments.Interfaces;
using cyviRix.Framework.Util;
using System;
using System.Net.Mail;

namespace cyviRix.FrameworkBO.Services.SendDocuments
{
    public class SendDocumentAddressValidator : ISendDocumentAddressValidator
    {
        public bool IsValidEmailSyntaxOrNullOrEmpty(String emailAddress)
        {
            var evr = new EmailAddressValidator();
            var valid = String.IsNullOrEmpty(emailAddress) || evr.IsValid(emailAddress);
            return valid;
        }

        public bool ValidateDirectMessageAddressSyntax(string directAddress)
        {
            // Unlike the email check, a Direct address must be present and at most 255 characters
            // long, so a 256-character address fails before its syntax is checked.
            if (String.IsNullOrEmpty(directAddress) || directAddress.Length > 255)
            {
                return false;
            }

            var valid = IsValidEmailSyntaxOrNullOrEmpty(directAddress);
            return valid;
        }
    }
}
