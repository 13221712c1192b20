/*
 * Holds one contact of a person: the contact's id, names, phone, email and relationship, all plain
 * strings except the id.
 */
using System;

namespace FrameworkBO.Server.InteliChart.Models
{
    public class PersonContactDto
    {
        public Guid ContactPersonUid { get; set; }
        public string ContactLastName { get; set; }
        public string ContactFirstName { get; set; }
        public string ContactPhone { get; set; }
        public string ContactEmail { get; set; }
        public string ContactRelationShip { get; set; }
    }
}
