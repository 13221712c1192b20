/*
 * Plain data shapes for Chiron appointments: a single appointment, a wrapper around one, a page of
 * them with links, and an outbound form.
 */
using System.Collections.Generic;

namespace cyviRix.FrameworkBO.WebServices.RestClients.Telemedicine.Chiron.DTO
{
    public class ChironAppointmentDto
    {
        public string uuid { get; set; }
        public string scheduled_at { get; set; }
        /// <summary>
        /// Uses the provider user shape, while patient_user uses the patient user shape.
        /// </summary>
        public ChironProviderUserDto_In provider_user { get; set; }
        public ChironPatientUserDto patient_user { get; set; }
        public string completed_at { get; set; }
        public string appointment_identifier { get; set; }
    }

    /// <summary>
    /// Refers to the provider, practice and patient by identifier strings, not by nested objects.
    /// </summary>
    public class ChironAppointmentDto_Out
    {
        public string time_zone { get; set; }
        public string scheduled_at { get; set; }
        public string provider_identifier { get; set; }
        public string practice_identifier { get; set; }
        public string patient_identifier { get; set; }
        public bool notify_patient { get; set; }
        public string appointment_identifier { get; set; }
    }

    public class ChironAppointmentDto_In
    {
        public ChironAppointmentDto appointment;
    }

    public class ChironAppointmentsDto_In
    {
        public List<ChironAppointmentDto> appointments;
        /// <summary>
        /// Holds previous and next links for paging through the list.
        /// </summary>
        public ChironPageLink links;
    }
}
