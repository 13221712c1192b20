/*
 * Provider shapes: a flat user, a provider record nesting that user, a wrapper, a page with links,
 * and an outbound form.
 */
using System.Collections.Generic;

namespace cyviRix.FrameworkBO.WebServices.RestClients.Telemedicine.Chiron.DTO
{
    /// <summary>
    /// Also used as the provider_user of ChironAppointmentDto.
    /// </summary>
    public class ChironProviderUserDto_In
    {
        public string uuid { get; set; }
        public string user_identifier { get; set; }
        public string last_name { get; set; }
        public string first_name { get; set; }
    }

    public class ChironProviderDto
    {
        public ChironProviderUserDto_In user;
        public string suffix;
        public string npi_number;
        public bool key_contact;
        public string filing_type;
    }

    public class ChironProviderDto_In
    {
        public ChironProviderDto provider;
    }

    /// <summary>
    /// Replaces the nested user with user_identifier and adds practice_identifier.
    /// </summary>
    public class ChironProviderDto_Out
    {
        public string user_identifier;
        public string suffix;
        public string practice_identifier;
        public string npi_number;
        public bool key_contact;
        public string filing_type;
    }

    public class ChironProvidersDto_In
    {
        public List<ChironProviderDto> providers;
        public ChironPageLink links;
    }
}
