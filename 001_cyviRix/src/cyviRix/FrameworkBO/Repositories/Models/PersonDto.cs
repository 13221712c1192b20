/*
 * A flat DTO with a person's key, name parts, inactive flag and a separately stored full name.
 */
using System;

namespace cyviRix.FrameworkBO.Repositories.Models
{
    public class PersonDto
    {
        public Guid PersonUid { get; set; }

        public string FirstName { get; set; }

        public string MiddleName { get; set; }

        public string LastName { get; set; }

        public bool Inactive { get; set; }

        public string FullName { get; set; }
    }
}
