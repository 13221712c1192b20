/*
 * Practice shapes: the full record, a wrapper for one, a page with links, and an outbound form.
 */
using System.Collections.Generic;

namespace cyviRix.FrameworkBO.WebServices.RestClients.Telemedicine.Chiron.DTO
{
    public class ChironPracticeDto
    {
        public string uuid;
        public string time_zone;
        public string tax_id;
        public string practice_identifier;
        public string office_phone;
        public string name;
        public string group_npi_number;
        public string facility_type;
        public string address_state;
        public string address_postal_code;
        public string address_line_2;
        public string address_line_1;
        public string address_country;
        public string address_city;
    }

    public class ChironPracticeDto_In
    {
        public ChironPracticeDto practice;
    }

    /// <summary>
    /// Has the same fields as ChironPracticeDto except uuid and office_phone.
    /// </summary>
    public class ChironPracticeDto_Out
    {
        public string time_zone;
        public string tax_id;
        public string practice_identifier;
        public string name;
        public string group_npi_number;
        public string facility_type;
        public string address_state;
        public string address_postal_code;
        public string address_line_2;
        public string address_line_1;
        public string address_country;
        public string address_city;
    }

    public class ChironPracticesDto_In
    {
        /// <summary>
        /// Paired with links for fetching further pages.
        /// </summary>
        public List<ChironPracticeDto> practices;
        public ChironPageLink links;
    }
}
