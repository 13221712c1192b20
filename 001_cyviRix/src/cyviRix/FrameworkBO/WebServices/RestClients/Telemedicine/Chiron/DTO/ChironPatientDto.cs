/*
 * Patient user shapes: a single user, wrappers for one and for a page with links, and an outbound
 * form.
 */
using System.Collections.Generic;

namespace cyviRix.FrameworkBO.WebServices.RestClients.Telemedicine.Chiron.DTO
{
    public class ChironPatientUserDto
    {
        public string uuid { get; set; }
        public string user_identifier { get; set; }
        public string last_name { get; set; }
        public string first_name { get; set; }
    }

    public class ChironPatientUserDto_In
    {
        public ChironPatientUserDto user;
    }

    public class ChironPatientDto_In
    {
        public ChironPatientUserDto_In patient;
    }

    public class ChironPatientsDto_In
    {
        public List<ChironPatientUserDto_In> patients;
        public ChironPageLink links;
    }

    /// <summary>
    /// Carries only the user and practice identifiers, with no name fields.
    /// </summary>
    public class ChironPatientDto_Out
    {
        public string user_identifier;
        public string practice_identifier;
    }
}
