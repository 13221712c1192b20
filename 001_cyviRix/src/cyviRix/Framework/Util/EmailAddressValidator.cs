/*
 * Accepts text only when it parses as a MailAddress, equals the parsed address once trimmed, and
 * has a dotted host.
 */
using System;
using System.Net.Mail;

namespace cyviRix.Framework.Util
{
    /// <summary>
    /// Checks that text is one plain e-mail address.
    /// </summary>
    public class EmailAddressValidator
    {
        public bool IsValid(string emailAddress)
        {
            if (string.IsNullOrWhiteSpace(emailAddress))
            {
                return false;
            }
            try
            {
                var address = new MailAddress(emailAddress.Trim());
                return address.Address == emailAddress.Trim() && address.Host.Contains(".");
            }
            catch (FormatException)
            {
                return false;
            }
        }
    }
}
