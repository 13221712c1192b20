/*
 * User shapes: a full user, a wrapper for one, a page with links, and an outbound form.
 */
using System.Collections.Generic;

namespace cyviRix.FrameworkBO.WebServices.RestClients.Telemedicine.Chiron.DTO
{
    public class ChironUserDto
    {
        public string uuid { get; set; }
        public string user_identifier { get; set; }
        public string last_name { get; set; }
        public string first_name { get; set; }
        public string mobile_phone { get; set; }
        public string email { get; set; }
        /// <summary>
        /// The date of birth is kept as a string, not parsed.
        /// </summary>
        public string dob { get; set; }
    }

    public class ChironUserDto_In
    {
        public ChironUserDto user;
    }

    public class ChironUsersDto_In
    {
        public List<ChironUserDto> users;
        public ChironPageLink links;
    }

    /// <summary>
    /// Has the same fields as ChironUserDto except uuid.
    /// </summary>
    public class ChironUserDto_Out
    {
        public string user_identifier { get; set; }
        public string last_name { get; set; }
        public string first_name { get; set; }
        public string mobile_phone { get; set; }
        public string email { get; set; }
        public string dob { get; set; }
    }
}
