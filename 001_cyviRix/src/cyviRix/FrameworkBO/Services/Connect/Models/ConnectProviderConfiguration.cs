/*
 * Flags for a provider's Connect state: licence, developer licence, activation, connection and job
 * activation, each false by default.
 */
using System;

namespace cyviRix.FrameworkBO.Services.Connect.Models
{
    public class ConnectProviderConfiguration
    {
        public bool IsLicensed { get; set; }

        public bool IsDeveloperLicense { get; set; }

        public bool IsActivated { get; set; }

        public bool IsConnected { get; set; }

        public bool IsJobActivated { get; set; }
    }
}
