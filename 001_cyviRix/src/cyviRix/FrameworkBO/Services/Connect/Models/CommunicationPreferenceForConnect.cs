/*
 * Holds a person's email, SMS and voice preference values, kept per integration partner by that
 * partner's id and name.
 */
using System;

namespace cyviRix.FrameworkBO.Services.Connect.Models
{
    public class CommunicationPreferenceForConnect
    {
        public Guid Id { get; set; }

        public Guid IntegrationPartnerId { get; set; }

        public string IntegrationPartnerName { get; set; }

        public string Email { get; set; }

        public string Sms { get; set; }

        public string Voice { get; set; }
    }
}
