using System;

namespace cyviRix.FrameworkBO.Services.Email.Models
{
    /// <summary>
    /// An email address with its display name.
    /// </summary>
    [Serializable]
    public class EmailAddress
    {
        public EmailAddress()
        {
        }

        public EmailAddress(string email, string name = null)
        {
            Email = email;
            Name = name;
        }

        public string Email { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// The address itself, as the logs list it.
        /// </summary>
        public override string ToString()
        {
            return Email;
        }
    }
}
