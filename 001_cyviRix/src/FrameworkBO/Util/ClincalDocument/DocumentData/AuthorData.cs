/*
 * Collects one author's identifier with names, addresses, phone numbers and e-mail addresses; the
 * lists start empty so items can be added at once, though a setter can replace a list with null.
 */
using System.Collections.Generic;

namespace FrameworkBO.Util.ClincalDocument.DocumentData
{
    /// <summary>An author of a document (a provider).</summary>
    public class AuthorData
    {
        /// <summary>
        /// No default: Id stays null until set.
        /// </summary>
        public IdentifierDataType Id { get; set; }
        public List<PersonName> Name { get; set; } = new List<PersonName>();
        public List<AddressData> Address { get; set; } = new List<AddressData>();
        public List<PhoneData> PhoneNumbers { get; set; } = new List<PhoneData>();
        public List<EmailData> EmailAddresses { get; set; } = new List<EmailData>();
    }
}
