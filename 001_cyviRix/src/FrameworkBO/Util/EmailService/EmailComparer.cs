/*
 * Treats two SendGrid addresses as equal when their Email strings match exactly and
 * case-sensitively, ignoring other properties; the hash uses the same string.
 */
using SendGrid.Helpers.Mail;
using System;
using System.Collections.Generic;

namespace FrameworkBO.Util.EmailService
{
    public class EmailComparer : IEqualityComparer<EmailAddress>
    {
        public bool Equals(EmailAddress x, EmailAddress y)
        {
            return x.Email.Equals(y.Email);
        }

        public int GetHashCode(EmailAddress obj)
        {
            return obj.Email.GetHashCode();
        }
    }
}
