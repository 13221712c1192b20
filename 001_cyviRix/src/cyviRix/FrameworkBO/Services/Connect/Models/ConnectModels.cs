using System;

namespace cyviRix.FrameworkBO.Services.Connect.Models
{
    /// <summary>
    /// An appointment as sent to the patient-engagement (Connect) partner.
    /// </summary>
    public class AppointmentForConnect
    {
        public Guid Id { get; set; }

        public bool IsCanceled { get; set; }

        public bool IsConfirmmed { get; set; }

        public Guid AppointmentTypeId { get; set; }

        public Guid RenderingProviderId { get; set; }

        public Guid ServiceSiteId { get; set; }

        public DateTime StartDateTime { get; set; }

        public PersonForConnect Person { get; set; }
    }

    public class PersonForConnect
    {
        public Guid Id { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string FullName { get; set; }

        public DateTime BirthDate { get; set; }

        public AddressForConnect Address { get; set; }

        public EmailForConnect[] Emails { get; set; }

        public PhoneForConnect[] Phones { get; set; }

        public CommunicationPreferenceForConnect CommunicationPreference { get; set; }

        public string Language { get; set; }
    }

    public class CommunicationPreferenceForConnect
    {
        public Guid Id { get; set; }

        public Guid IntegrationPartnerId { get; set; }

        public string IntegrationPartnerName { get; set; }

        public string Email { get; set; }

        public string Sms { get; set; }

        public string Voice { get; set; }
    }

    public class AddressForConnect
    {
        public string Street { get; set; }

        public string City { get; set; }

        public string State { get; set; }

        public string Zip { get; set; }
    }

    public class EmailForConnect
    {
        public string Name { get; set; }

        public string Address { get; set; }
    }

    public class PhoneForConnect
    {
        public string Name { get; set; }

        public string Number { get; set; }

        public string Type { get; set; }
    }

    public class ProviderForConnect
    {
        public Guid Id { get; set; }

        public string Name { get; set; }

        public bool Inactive { get; set; }
    }

    public class ServiceSiteForConnect
    {
        public Guid Id { get; set; }

        public string Name { get; set; }

        public bool Inactive { get; set; }

        public string PhoneNumber { get; set; }

        public AddressForConnect Address { get; set; }
    }

    public class AppointmentTypeForConnect
    {
        public Guid Id { get; set; }

        public string Name { get; set; }

        public bool Inactive { get; set; }
    }

    /// <summary>
    /// The partner's answer about an appointment, with the raw response body.
    /// </summary>
    public class ConnectAppointmentStatus
    {
        public bool Confirmed { get; set; }

        public bool Canceled { get; set; }

        public string RawResponse { get; set; }
    }

    public class ConnectProviderConfiguration
    {
        public bool IsLicensed { get; set; }

        public bool IsDeveloperLicense { get; set; }

        public bool IsActivated { get; set; }

        public bool IsConnected { get; set; }

        public bool IsJobActivated { get; set; }
    }
}
